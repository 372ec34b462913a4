// The parts of MainScene that the view builders hang their objects on and share.
using Syreza;
using UnityEngine;

namespace Player
{
    /// <summary>The parts of MainScene the view builders hang their objects on.</summary>
    public class MainUi
    {
        public Transform Canvas;
        public Transform Views;
        public Transform Header;
        public WBNavigationManager Navigation;
        public WBViewController MainView;
        public MessageChoiceAlertView ChoiceAlertPrefab;
        public CampaignManager Campaign;
    }
}
