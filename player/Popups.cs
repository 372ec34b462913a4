// MainScene's the controllers that show server-driven alerts, and their alert prefabs.
namespace Player
{
    public static class Popups
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
