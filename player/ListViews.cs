// MainScene's the pack list and the level list (their table views, cells and previews).
namespace Player
{
    public static class ListViews
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
