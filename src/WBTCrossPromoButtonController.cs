/*
 * Decides whether to show the cross-promotion button and handles its clicks. The server config is
 * read lazily into m_config and dropped whenever a DavinciConnector.Settings message arrives.
 * Visibility is re-evaluated on that message and each time the ViewController on this object is
 * about to show, and the button is hidden when the view is about to hide. A click tries to open
 * the installed app, otherwise opens a store link, and logs which of the two happened.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using UniRx;

public class WBTCrossPromoButtonController : MonoBehaviour 
{
    private const string WB2_IOS_APP_ID = "wordbrainthemes://";
    private const string WB2_IOS_URL = "https://app.adjust.com/o0xdtl";

    private const string WB2_ANDROID_APP_ID = "se.meldenix.wordbrain2";
    private const string WB2_ANDROID_GOOGLE_URL = "https://app.adjust.com/yeap6m";
    private const string WB2_ANDROID_AMAZON_URL = "amzn://apps/android?asin=B01G21MHUQ";

    private const string WB2_CROSS_PROMO_CONFIG_KEY = "WBTCrossPromo";
    private const string WB2_CROSS_PROMO_ELEMENT_KEY = "WBTCrossPromoButton";

    [SerializeField] private Button m_crossPromoButton;

    private WBTCrossPromoConfig m_config;
    
    private void Awake()
    {
    }

    private void Start()
    {
        MessageBroker.Default.Receive<DavinciConnector.Settings>().Subscribe(settings =>
         {
             // Clearing the cache makes Config read the client property again under the new
             // settings.
             m_config = null;
             TryShowButton();
         }).AddTo(this);

        // Main button listener
        m_crossPromoButton.onClick.AddListener(OpenWBTCrossPromo);

        // A ViewController component is required on the same GameObject.
        var viewController = GetComponent<ViewController>();
        viewController.OnWillShow += OnWillShow;
        viewController.OnWillHide += OnWillHide;
    }

    private WBTCrossPromoConfig Config
    {
        get
        {
            if(m_config == null)
            {
                m_config = Spitfire.Common.GetClientProperty<WBTCrossPromoConfig>(WB2_CROSS_PROMO_CONFIG_KEY, new WBTCrossPromoConfig());
            }

            return m_config;
        }
    }


    private void OnWillShow()
    {
        TryShowButton();
    }

    private void OnWillHide()
    {
        m_crossPromoButton.gameObject.CustomActivate(false);
    }

    private void TryShowButton()
    {
        bool shouldShowButton = false;
        // The button needs the server switch on and no test level set. Without an A/B test, it
        // then always shows.
        if (Config.IsEnabledInServer && !HasTestLevels)
        {
            if (Config.HasABTest)
            {
                // On the first check, the user is assigned to the first group, in list order,
                // whose conditions are met, and the button shows unless that group is Control. If
                // no group qualifies, nothing is assigned and the button stays hidden until a
                // later check.
                if (!Config.ABTest.IsAssigned)
                {
                    for (int i = 0; i < Config.ABTest.GroupCount; i++)
                    {
                        var group = Config.ABTest.ABTestGroups[i];
                        if (group.HasMetConditions())
                        {
                            var assignedGroupType = Config.ABTest.Assign(group);
                            shouldShowButton = assignedGroupType != ClientABTestConfig.GroupType.Control;
                            break;
                        }
                    }
                }
                else
                {
                    // Once a group is assigned, it decides alone: any group except Control shows
                    // the button.
                    shouldShowButton = !Config.ABTest.IsAssignedToGroup(ClientABTestConfig.GroupType.Control);
                }
            }
            else
            {
                shouldShowButton = true;
            }
       }

        // This is also called with false, so a button shown earlier is hidden when the conditions
        // no longer hold.
        m_crossPromoButton.gameObject.CustomActivate(shouldShowButton);

        if (shouldShowButton)
        {
            // The shown event is logged on every check that shows the button, including each
            // OnWillShow.
            SendShowEvent();
        }
    }

    bool HasTestLevels
    {
        get
        {
            // Test levels only count when the key exists and holds a level set other than
            // LevelManager.REGULAR_LEVEL_SET.
            return PlayerPrefs.HasKey(LevelManager.LEVEL_SET_TEST_KEY) && PlayerPrefs.GetString(LevelManager.LEVEL_SET_TEST_KEY) != LevelManager.REGULAR_LEVEL_SET;
        }
    }

    private void SendShowEvent()
    {
        // Log GUI_shown Event
         Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, WB2_CROSS_PROMO_ELEMENT_KEY, string.Empty, string.Empty);
    }

    /// <summary>
    /// Tries to launch the installed app and, if that fails, opens the iOS link or the store link
    /// matching where this Android build was installed from.
    /// </summary>
    public void OpenWBTCrossPromo()
    {
        // Logged as "open" when the app launches, or "install" when it does not and the link is
        // opened instead.
        string action = "open";
        string downloadUrl = Syreza.Environment.Instance.DownloadUrl;

        bool success = false;
        bool iOS = AppUtils.Platform == RuntimePlatform.IPhonePlayer;
        // On iOS the URL scheme constant is tried; on every other platform the Android package id
        // is tried.
        success = AppUtils.OpenApp(iOS ? WB2_IOS_APP_ID : WB2_ANDROID_APP_ID);
        // The download URL read from Environment above is always replaced here by the iOS, Amazon
        // or Google link.
        downloadUrl = iOS ? WB2_IOS_URL : Syreza.Environment.Instance.AndroidInstalledFrom == Syreza.AndroidStore.Amazon ? WB2_ANDROID_AMAZON_URL : WB2_ANDROID_GOOGLE_URL;

        if (!success)
        {
            action = "install";
            Application.OpenURL(downloadUrl);
        }

        // Send Event
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, WB2_CROSS_PROMO_ELEMENT_KEY, "click", action);
    }
}
