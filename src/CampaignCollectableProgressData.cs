/*
 * Alert data that adds a collectable count and a nullable progress rank.
 */
using DavinciConnector;

public class CampaignCollectableProgressData : Syreza.MessageChoiceAlertData
{
	public int CurrentCollectableCount { get; set; }
	public int? CurrentRank { get; set; }
}
