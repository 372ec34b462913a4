/*
 * Two seconds after start, offers a rate-the-app alert up to three times, and only once the
 * current pack for the active language is 2 or higher. A PlayerPrefs counter counts each showing.
 * Confirming sets the counter to 99 so the offer never returns, grants ten hints, shows a snackbar
 * and opens the store page. The later button shows how many offers remain.
 */
using System;
using System.Collections;
using UnityEngine;
using Fenlera;
using Syreza;
using Fenlera.Privacy;
using UnityEngine.UI;

public class RateUsController : MonoBehaviour
{
    [SerializeField]
    private AlertViewNew rateUsAlertPrefab;

	IEnumerator Start () 
    {
        yield return new WaitForSeconds(2f);
        TryShowRateUs();
	}

    private void TryShowRateUs() 
    {
        if (!TitaniumRateDialogIsQualified())
        {
            return;
        }

        int shownCount = PlayerPrefs.GetInt("RatePopupShown", 0);
        int maxShowCount = 3;

	    // GetCurrentPack reads the entry for the active localization language.
	    if(shownCount < maxShowCount && 
	        Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack() >= 2)
	    {
            // The count rises when the alert is shown, so a dismissed offer still uses up one of
            // the three.
            PlayerPrefs.SetInt("RatePopupShown", ++shownCount);

		    Action onConfirm = () => {
                // 99 is above maxShowCount, so the check above fails from then on.
                PlayerPrefs.SetInt("RatePopupShown", 99);
                int hintsGained = 10;
                Spitfire.WordBrainMethods.GiveHints(hintsGained, DepositHintsRequest.RATE_APP, null);
                SnackbarHelper.ShowNewHintsEarned(hintsGained);
                Singleton<SocialManager>.Instance.OpenAppStorePage();
		    };

		    var localization = Localization.Instance;

            // After the first showing shownCount is 1, so the label ends with "(2)"; after the
            // third it ends with "(0)".
            string laterText = string.Format("{0} ({1})", localization.GetUpperCaseString("rate_popup_later_button"), maxShowCount - shownCount);

            MessageChoiceAlertData messageChoiceAlertData = new MessageChoiceAlertData
			{
				OnConfirm = onConfirm,
				titleText = localization.GetUpperCaseString("rate_popup_title"),
				bodyText = localization.GetUpperCaseString("rate_popup_message"),
				confirmButtonText = localization.GetUpperCaseString("rate_popup_ok_button"),
				cancelButtonText = laterText
			};

            AlertViewManagerNew.Instance.ShowFirst(rateUsAlertPrefab, messageChoiceAlertData);
	    }
    }

    private bool TitaniumRateDialogIsQualified()
    {
        return true;
    }	
}
