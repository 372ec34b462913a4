// MainScene's the daily challenge: the event button, collectables, the campaign alerts and the reminder.
namespace Player
{
    public static class CampaignViews
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
