/// <summary>
/// Ad placements that are not tied to a board; the value is passed where a board size goes.
/// </summary>
public static class AdPlacement
{
	public const int SessionMilestone = 0;
}
