/*
 * Shows a one-time prompt asking the player to connect Facebook whenever a settings message
 * arrives on the default message broker. The handler reads a client property config. The prompt
 * appears only when that config allows it, the shown flag is absent from PlayerPrefs, and no
 * non-regular level set test value is stored. Accepting starts a Facebook login, and cancelling or
 * a failed login shows a second, decline alert.
 */
using UnityEngine;
using UniRx;
using Fenlera;
using System;
using Syreza;
using DavinciConnector;

public class FacebookConnectAlertController : MonoBehaviour
{
    [SerializeField]
    private AlertViewNew m_ConnectToFacebookAlertPrefab;

    [SerializeField]
    private AlertViewNew m_DeclinedFacebookConnectAlertPrefab;

    private const string FACEBOOK_CONNECT_SERVER_KEY = "FacebookConnect";
    private const string FACEBOOK_CONNECT_ALERT_SHOWN_KEY = "FacebookConnectAlertShown";

    private void Start()
    {
        MessageBroker.Default.Receive<DavinciConnector.Settings>().Subscribe((DavinciConnector.Settings settings) =>
        {
            FacebookConnectConfig config = Spitfire.Common.GetClientProperty<FacebookConnectConfig>(FACEBOOK_CONNECT_SERVER_KEY, new FacebookConnectConfig());
            TryShowFacebookConnect(config);
        }).AddTo(this);
    }

    private void TryShowFacebookConnect(FacebookConnectConfig config)
    {
        // Any stored level set test value other than the regular one suppresses the prompt, while
        // having no such key stored leaves this check false.
        bool disableFacebookPopupForDevTeam = PlayerPrefs.HasKey(LevelManager.LEVEL_SET_TEST_KEY) && PlayerPrefs.GetString(LevelManager.LEVEL_SET_TEST_KEY) != LevelManager.REGULAR_LEVEL_SET;

        if (config.CanShowPopup && !PlayerPrefs.HasKey(FACEBOOK_CONNECT_ALERT_SHOWN_KEY) && !disableFacebookPopupForDevTeam)
        {
            PromptFacebookConnect();
        }
    }

    private void PromptFacebookConnect()
    {
        Localization localization = Singleton<Localization>.Instance;

        MessageChoiceAlertData data = new MessageChoiceAlertData
        {
            OnConfirm = AcceptFacebookLogin,
            OnCancel = DeclineFacebookLogin,
            titleText = localization.GetUpperCaseString("connect_to_facebook_header"),
            bodyText = localization.GetUpperCaseString("connect_to_facebook_body"),
            confirmButtonText = localization.GetUpperCaseString("connect_facebook"),
        };

        Singleton<AlertViewManagerNew>.Instance.Show(m_ConnectToFacebookAlertPrefab, data);
        // The flag is written right after the alert is shown, so the prompt is not offered again
        // even if the player never answers it; only the key's presence is checked, never its
        // value.
        PlayerPrefs.SetInt(FACEBOOK_CONNECT_ALERT_SHOWN_KEY, 1);
    }

    private void AcceptFacebookLogin()
    {
        UserMethodsMobile userMethodsMobile = Spitfire.UserMethods as UserMethodsMobile;
        userMethodsMobile.LoginWithFacebook((bool facebookSDKLoginResult) =>
        {
            // Only a false login result leads to the decline alert, and success does nothing
            // further here.
            if (!facebookSDKLoginResult)
            {
                DeclineFacebookLogin();
            }
        });
    }

    private void DeclineFacebookLogin()
    {
        Localization localization = Singleton<Localization>.Instance;

        // No OnConfirm or OnCancel is set, so this alert only informs the player.
        MessageChoiceAlertData data = new MessageChoiceAlertData
        {
            titleText = localization.GetUpperCaseString("connect_to_facebook_header"),
            bodyText = localization.GetUpperCaseString("connect_to_facebook_body_decline"),
            confirmButtonText = localization.GetUpperCaseString("okay_thanks"),
        };

        Singleton<AlertViewManagerNew>.Instance.Show(m_DeclinedFacebookConnectAlertPrefab, data);
    }
}
