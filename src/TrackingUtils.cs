using System.Collections.Generic;
using Fabric.Answers;

/// <summary>
/// Reports revenue to the analytics service.
/// </summary>
public static class TrackingUtils
{
	public static void TrackRevenue(float amountUsd)
	{
		Answers.LogCustom("Revenue", new Dictionary<string, object> { { "AmountUsd", amountUsd } });
	}
}
