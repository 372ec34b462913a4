/*
 * Listens for the queue executor's force-upgrade event and shows an alert whose confirm button
 * opens the app store page through the social manager.
 */
using Fenlera;
using Syreza;
using UnityEngine;

public class ForceUpdateController : MonoBehaviour
{
    [SerializeField]
    private MessageChoiceAlertView forceUpdateAlertPrefab;
    
    
    void Start()
    {
        // The handler is added in Start and never removed in this class.
        Spitfire.QueueExecutor.ForceUpgradeReceivedEvent += OnForceUpdate;
    }

    private void OnForceUpdate()
    {
        Localization localization = Singleton<Localization>.Instance;
        // The iOS message key is used for the body on every platform, and no cancel action is set.
        MessageChoiceAlertData data = new MessageChoiceAlertData
        {
            OnConfirm = OnConfirm,
            titleText = localization.GetUpperCaseString("force_upgrade_title"),
            bodyText = localization.GetUpperCaseString("force_upgrade_message_ios"),
            confirmButtonText = localization.GetUpperCaseString("force_upgrade_button"),
        };
        
        Singleton<AlertViewManagerNew>.Instance.ShowFirst(forceUpdateAlertPrefab, data);
    }

    private void OnConfirm()
    {
        Singleton<SocialManager>.Instance.OpenAppStorePage();
    }
}
