// MainScene's debug console (IMGUI) with the notification scheduler its button uses.
using Fenlera;

namespace Player
{
    public static class ConsoleView
    {
        public static void Build(MainUi ui)
        {
            WBConsoleWindow console = SceneKit.Make<WBConsoleWindow>("ConsoleWindow");
            console.Set("_notificationScheduler", console.gameObject.AddComponent<NotificationScheduler>());
        }
    }
}
