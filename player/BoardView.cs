// MainScene's the board view, its tiles and answer row, the level-complete, pack-complete and game-complete views.
namespace Player
{
    public static class BoardView
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
