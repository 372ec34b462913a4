// MainScene's the debug console.
namespace Player
{
    public static class ConsoleView
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
