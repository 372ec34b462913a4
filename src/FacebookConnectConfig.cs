using Fenlera;

[System.Serializable]
public class FacebookConnectConfig
{
    public EnableConfig Popup;
    public EnableConfig SettingsButton;

    /// <summary>
    /// Whether we want to see the Settings button or not.
    /// </summary>
    public bool CanShowSettingsButton{ get{ return SettingsButton != null && SettingsButton.IsEnabledAndHasMetConditions; } }

    /// <summary>
    /// Whether we want to see the popup or not.
    /// </summary>
    public bool CanShowPopup{ get {return Popup != null && Popup.IsEnabledAndHasMetConditions; } }
}
