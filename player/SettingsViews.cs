// MainScene's the settings, language and tutorial views and the sound switch.
namespace Player
{
    public static class SettingsViews
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
