// MainScene's the views to fetch and to create a puzzle, and the puzzle-created view.
namespace Player
{
    public static class PuzzleViews
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
