/*
 * Serializable record of a grid position and a value, plus a list extension that sums the values;
 * an empty list totals zero.
 */
using System.Collections.Generic;

[System.Serializable]
public class Collectable {
	public int m_xPos;
	public int m_yPos;
	public int m_value;

	public override string ToString()
	{
		return string.Format("[Collectable] XPos: {0} YPos: {1} Value:{2}", m_xPos, m_yPos, m_value);
	}
}

public static class CollectableExtensions
{
	public static int TotalValue(this List<Collectable> collectables)
	{
		var total = 0;
		collectables.ForEach(coll => total += coll.m_value);

		return total;
	}
}
