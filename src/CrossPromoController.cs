/*
 * Shows cross-promotion alerts whenever a DavinciConnector.Settings message arrives. It reads
 * CrossPromoPopupConfig, and for each entry that ShouldShowPopup allows and whose EventName has no
 * PlayerPrefs key yet, it builds CrossPromoAlertData and passes it to AlertViewManagerNew.
 * Confirming logs the event, grants any reward, stores the EventName key so the entry is skipped
 * from then on, and opens the download URL. Cancelling only reschedules the retry and logs the
 * dismissal.
 */
using UnityEngine;
using Fenlera;
using UniRx;

public class CrossPromoController : MonoBehaviour 
{
    [SerializeField] private CrossPromoAlertView m_crossPromoAlertPrefab;

    private void Start()
    {
         // AddTo ties the subscription to this object's lifetime. Every settings message reruns
         // the check, so an unconfirmed popup can appear again after each one.
         MessageBroker.Default.Receive<DavinciConnector.Settings>().Subscribe(settings =>
         {
             TryShowPopup();
         }).AddTo(this);
    }

    private void TryShowPopup()
    {
        var config = CrossPromoPopupConfig.GetConfig();
        if(config.Popups != null)
        {
            // Show is called for every qualifying entry in the same pass, not just the first.
            for (int i = 0; i < config.Popups.Length; i++)
            {
                var crossPromoConfig = config.Popups[i];
                // The PlayerPrefs key is the entry's EventName, so entries that share an EventName
                // share one confirmed flag.
                if (crossPromoConfig.ShouldShowPopup() && !HasBeenCrossPromotedToTitle(crossPromoConfig.EventName))
                {
                    var localization = Singleton<Localization>.Instance;
                    var data = new CrossPromoAlertData
                    {
                        titleText = localization.GetUpperCaseString("game_ad_title"),
                        confirmButtonText = localization.GetUpperCaseString("game_ad_download_button"),
                        adContainerPath = "Prefabs/CrossPromo/" + crossPromoConfig.PrefabName
                    };

                    // Body
                    if (!string.IsNullOrEmpty(crossPromoConfig.BodyTextKey))
                    {
                        var unformattedMessage = localization.GetUpperCaseString(crossPromoConfig.BodyTextKey);
                        if (crossPromoConfig.Reward != null)
                        {
                           // The reward fills the {0} placeholder of the localized text. For
                           // example, the text "WIN {0} HINTS" with Reward 5 gives "WIN 5 HINTS".
                           data.bodyText = string.Format(unformattedMessage, crossPromoConfig.Reward.Value);
                        }
                        else
                        {
                            data.bodyText = unformattedMessage;
                        }
                    }

                    data.EventName = crossPromoConfig.EventName;
                    data.Reward = crossPromoConfig.Reward;
                    data.DownloadUrl = crossPromoConfig.DownloadUrl;

                    // This is the only path that writes the PlayerPrefs key, so a dismissed popup
                    // stays eligible for later passes.
                    data.OnConfirm = delegate
                    {
                        //Log GUI_Left EN with Action-> «accept» Label -> crossPromo
                        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, data.EventName, "accept", string.Empty);

                        if (data.Reward != null)
                        {
                            Spitfire.WordBrainMethods.GiveHints(data.Reward.Value, DepositHintsRequest.CROSS_PROMO_COMPLETE, null);
                            SnackbarHelper.ShowNewHintsEarned(data.Reward.Value);
                        }

                        MarkAsCrossPromotedToTitle(data.EventName);

                        // Open URL
                        Application.OpenURL(data.DownloadUrl);
                    };

                    // data and crossPromoConfig are declared inside the loop body, so each
                    // delegate captures its own entry rather than the last one.
                    data.OnCancel = delegate 
                    {
                        crossPromoConfig.ScheduleNextTimeToRetry();
                        //Log GUI_Left EN with Action-> «dismiss» Label -> crossPromo
                        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, data.EventName, "dismiss", string.Empty);
                    };

                    Singleton<AlertViewManagerNew>.Instance.Show(m_crossPromoAlertPrefab, data);

                    //Log GUI_shown event
                    Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, data.EventName, string.Empty, string.Empty);
                }
            }
        }
    }


    /// <summary>
    /// Only the key's presence counts; the stored value is never read.
    /// </summary>
    private bool HasBeenCrossPromotedToTitle(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    private void MarkAsCrossPromotedToTitle(string key)
    {
        PlayerPrefs.SetInt(key, 1);
    }
}
