/*
 * Drives the campaign's main menu button and its chain of alerts from the state ChallengeManager
 * reports. Start hooks the main view's show and hide events and the challenge load events, and
 * those paths lead to TryShowMainButton or UpdateButtonState. Those methods turn the enabled,
 * local-data, collection-day, stamp and completion checks into one button state. Button clicks
 * open alerts through AlertViewManagerNew, and the form alert, when turned on, hands over to the
 * come-back alert in each of its close paths. That alert refreshes the button whenever it closes.
 * Alert texts are looked up under the active theme's name, and share marks are kept in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using System;
using Syreza;

public class CampaignManager : Singleton<CampaignManager>
{
    /// <summary>
    /// Event names join CAMPAIGN_KEY with a suffix. CAMPAIGN_KEY is a const fixed at compile time,
    /// so it being declared below these fields does not affect their values.
    /// </summary>
    public static readonly string MainButtonEvent = CAMPAIGN_KEY + "_MainButton";
    public static readonly string IntroAlertEvent = CAMPAIGN_KEY + "_IntroAlert";
    public static readonly string FormEvent = CAMPAIGN_KEY + "_FormAlert";
    public static readonly string ComeBackAlertEvent = CAMPAIGN_KEY + "_ComeBackAlert";

    [SerializeField] private ThemeModel m_campaignTheme;
    [SerializeField] private ThemeModel m_defaultTheme;
    [SerializeField] private AlertViewNew m_campaignGenericAlertPrefab;
    [SerializeField] private AlertViewNew m_campaignComeBackAlertPrefab;

    /// <summary>
    /// When true, the come-back click and the daily-completion alert go through the form alert
    /// before the come-back alert.
    /// </summary>
    [SerializeField] private bool m_showFormAlert = false;
    [SerializeField] private AlertViewNew m_campaignFormAlertPrefab;

    [SerializeField] private CampaignMainButton m_campaignMainButton;
    [SerializeField] private WBViewController m_mainViewController;

    [SerializeField] private CampaignCollectAnimation m_collectAnimationPrefab;
    [SerializeField] private Transform m_collectAnimationTarget;

    public const string CAMPAIGN_KEY = "Easter2017";


    void Awake()
    {
        if(m_showFormAlert)
        {
        }
    }

    private void Start()
    {
        // Showing the main view re-evaluates the button state, and hiding it hides the button.
        m_mainViewController.OnWillShow += OnViewWillShow;
        m_mainViewController.OnWillHide += OnViewWillHide;

        AddLoadStartListeners();
        AddLoadCompleteListeners();
    }

    private void AddLoadStartListeners()
    {
        // Removing before adding keeps a single subscription however many times this runs.
        ChallengeManager.Instance.OnChallengeDataLoadStarted -= OnChallengeLoadStarted;
        ChallengeManager.Instance.OnChallengeDataLoadStarted += OnChallengeLoadStarted;
    }

    private void AddLoadCompleteListeners()
    {
        ChallengeManager.Instance.OnChallengeDataLoadCompleted -= OnChallengeLoadCompleted;
        ChallengeManager.Instance.OnChallengeDataLoadCompleted += OnChallengeLoadCompleted;
    }

    #region View Callbacks
    void OnViewWillShow()
    {
        TryShowMainButton();
    }

    void OnViewWillHide()
    {
        // Hide is only called while the button is active in the hierarchy.
        if(m_campaignMainButton.gameObject.activeInHierarchy)
        {
            m_campaignMainButton.Hide(null, null);
        }
    }
    #endregion

    #region Challenge Loading Callbacks
    private void OnChallengeLoadStarted()
    {
        // Re-registers the completion handler at each load start; the remove-then-add in
        // AddLoadCompleteListeners keeps it from being doubled.
        AddLoadCompleteListeners();
        // While loading, the button shows Loading when online and Disabled when offline; the
        // completion callback later replaces this state.
        if(!ConnectivityHelper.HasInternetConnection)
        {
            m_campaignMainButton.SetState(CampaignMainButton.State.Disabled);
        }
        else
        {
            m_campaignMainButton.SetState(CampaignMainButton.State.Loading);
        }
    }

    private void OnChallengeLoadCompleted()
    {
        TryShowMainButton();
    }
    #endregion

    public bool HasActiveCampaign()
    {
        return ChallengeManager.Instance.HasChallenge();
    }

    private void TryShowMainButton()
    {
        // A disabled challenge config sets Disabled before any other check; only an enabled
        // challenge reaches UpdateButtonState.
        if(!ChallengeManager.Instance.IsChallengeEnabled)
        {
            m_campaignMainButton.SetState(CampaignMainButton.State.Disabled);
        }
        else
        {
            UpdateButtonState();
        }
    }

    /// <summary>
    /// Chooses the state in order: without local data it is Disabled. On or after the collection
    /// day it is Collect if stamps are above zero, and Disabled if not. Before that day it is
    /// ComeBack if the current challenge is completed, else Timer. For example, with the collection
    /// day at 105, today at 103 and the challenge finished, the button shows ComeBack.
    /// </summary>
    private void UpdateButtonState()
    {
        if(!ChallengeManager.Instance.HasLocalData())
        {
            m_campaignMainButton.SetState(CampaignMainButton.State.Disabled);
            return;
        }

        if(IsTimeToCollect())
        {
            
            m_campaignMainButton.SetState(HasReward() ? CampaignMainButton.State.Collect : CampaignMainButton.State.Disabled);
        }
        else
        {
            if(ChallengeManager.Instance.HasCompletedCurrentChallenge())
            {
                m_campaignMainButton.SetState(CampaignMainButton.State.ComeBack);
            }
            else
            {
                m_campaignMainButton.SetState(CampaignMainButton.State.Timer);
            }
        }
    }

    private bool IsTimeToCollect()
    {
        DateTime collectionDate = ChallengeManager.Instance.GetCollectionDate();
        // Only day-of-year numbers are compared, so the years of both values play no part: with
        // GetDayOfYear at 106 and a collection date on day 105, 106 >= 105 gives true.
        int dayOfYear = ChallengeManager.Instance.GetDayOfYear();

        // can only compare day because collection date is the challenge date time indicator, which has 00:00:00 time

        return dayOfYear >= collectionDate.DayOfYear;
    }

    /// <summary>
    /// Unlike the private overload, this compares full DateTime values, so the time of day counts:
    /// a dateToCheck one second before the collection date returns false.
    /// </summary>
    public bool IsTimeToCollect(DateTime dateToCheck)
    {
        DateTime collectionDate = ChallengeManager.Instance.GetCollectionDate();
        return dateToCheck >= collectionDate;
    }

    private bool HasReward()
    {
        // Collecting is offered only with a positive stamp count from ChallengeManager.
        return ChallengeManager.Instance.CurrentStamps() > 0;
    }

    public bool HasSharedToday()
    {
        int dayOfYear = ChallengeManager.Instance.GetDayOfYear();
        // The key joins the current theme name, the current year and the day of year with no
        // separators, and only its presence is checked. CampaignTheme() switches to the default
        // theme when no campaign is active, so the same day then gives a different key.
        return PlayerPrefs.HasKey(CampaignTheme().Name + DateTime.Now.Year + dayOfYear);
    }

    public void SetSharedToday()
    {
        int dayOfYear = ChallengeManager.Instance.GetDayOfYear();
        // Writes the same key that HasSharedToday checks; the stored value 1 is never read, only
        // the key's presence.
        PlayerPrefs.SetInt(CampaignTheme().Name + DateTime.Now.Year + dayOfYear, 1);
    }

    private bool HasSubmittedFormToday()
    {
        return CampaignFormAlertView.HasSubmittedFormToday();
    }

    private bool HasSubmittedFormAtLeastOnce()
    {
        return CampaignFormAlertView.HasSubmittedFormAtLeastOnce();
    }

    public ThemeModel CampaignTheme()
    {
        // Falls back to the default theme whenever ChallengeManager reports no challenge. This
        // also changes the prefix used by GetLocalizedString and the share keys.
        return HasActiveCampaign() ? m_campaignTheme : m_defaultTheme;
    }

    public ThemeModel DefaultTheme()
    {
        return m_defaultTheme;
    }

    #region Main Button Events
    public void ComeBackClick()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, MainButtonEvent, "ComeBackButton", "click");
        // && binds tighter than ||, so the come-back alert opens when the form is off or was
        // already submitted today. Otherwise the form alert opens, and it leads on to the
        // come-back alert itself.
        if(m_showFormAlert && HasSubmittedFormToday() || !m_showFormAlert)
        {
            ShowComeBackAlert();
        }
        else
        {
            ShowFormAlert(null, null);
        }
    }

    public void PlayGameClick()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, MainButtonEvent, "PlayButton", "click");
        ShowPlayAlert();
    }

    public void CollectClick()
    {
        // The logged label is the player's stamp count from UserProperties, while the hint count
        // below uses ChallengeManager's stamp count.
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, MainButtonEvent, "ConvertStampsButton", UserProperties.Instance.playerProgress.stamps.ToString());
        // Hints are the stamp count times the config modifier, rounded up: 7 stamps at 0.5 give
        // 3.5, so 4 hints. Any positive product below 1 still gives 1.
        int hintAmountToGive = Mathf.CeilToInt(ChallengeManager.Instance.CurrentStamps() * ChallengeManager.Instance.GetCollectableToHintModifier());
        // The animation is spawned under the main view and moved to the last sibling, so it draws
        // over the view's other children.
        CampaignCollectAnimation animation = SpawningHelper.InstantiateUnderWithPrefabTransforms(m_collectAnimationPrefab.gameObject, m_mainViewController.transform).GetComponent<CampaignCollectAnimation>();
        animation.transform.SetAsLastSibling();
        // Hints are granted and announced only when the animation finishes, using the amount
        // captured before the stamps are reset below.
        animation.Animate(m_collectAnimationTarget.position, () =>
            {
                Spitfire.WordBrainMethods.GiveHints(hintAmountToGive, DepositHintsRequest.STAMPS_CONVERSION, null);
                SnackbarHelper.ShowNewHintsEarned(hintAmountToGive);
            }
        );

        // Stamps are reset and the button set to Disabled at once, without waiting for the
        // animation callback.
        ChallengeManager.Instance.ResetStamps();

        m_campaignMainButton.SetState(CampaignMainButton.State.Disabled);
    }
    #endregion

    #region Intro Alert
    private void ShowPlayAlert()
    {
        // Confirm opens the campaign level, while cancel and hide only log events. Title and body
        // use theme-prefixed keys, but the button text uses the unprefixed "start_playing" key.
        MessageChoiceAlertData data = new MessageChoiceAlertData
        {
            OnConfirm = PlayCampaignGame,
            OnCancel = IntroAlertDismissed,
            OnHidden = IntroAlertHidden,
            titleText = GetLocalizedString("campaign_intro_alert_title"),
            bodyText = GetLocalizedString("campaign_intro_alert_body"),
            confirmButtonText = Localization.Instance.GetUpperCaseString("start_playing")
        };

        AlertViewManagerNew.Instance.Show(m_campaignGenericAlertPrefab, data);
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, IntroAlertEvent, string.Empty, string.Empty);
    }

    private void PlayCampaignGame()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, IntroAlertEvent, "PlayButton", "click");
        LevelDataSource.Open(ChallengeManager.Instance, null);
    }

    private void IntroAlertDismissed()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, IntroAlertEvent, "CloseButton", "click");
    }

    private void IntroAlertHidden()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, IntroAlertEvent, string.Empty, string.Empty);
    }
    #endregion

    public int GetShareReward()
    {
        return ChallengeManager.Instance.GetShareReward();
    }

    public int? GetRank(int collectableCount)
    {
        return ChallengeManager.Instance.GetRank(collectableCount);
    }

    #region Form Alert POC
    public void ShowFormAlert(Action onConfirm, Action onCancel)
    {
        // Each way the form alert closes logs its own event, refreshes the button and then opens
        // the come-back alert. Confirm forwards onConfirm to that alert, while cancel and hide
        // forward onCancel.
        MessageChoiceAlertData data = new MessageChoiceAlertData
        {
            OnConfirm = () =>
            {
                Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, FormEvent, "SubmitButton", "");
                UpdateButtonState();
                ShowComeBackAlert(onConfirm);
            },
            OnCancel = () =>
            {
                Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, FormEvent, "CloseButton", "");
                UpdateButtonState();
                ShowComeBackAlert(onCancel);
            },
            OnHidden = () =>
            {
                UpdateButtonState();
                FormAlertHidden();
                ShowComeBackAlert(onCancel);
            },
            titleText = GetLocalizedString("campaign_form_alert_title"),
            bodyText = GetLocalizedString("campaign_form_alert_body"),
            confirmButtonText = GetLocalizedString("done")
        };

        AlertViewManagerNew.Instance.Show(m_campaignFormAlertPrefab, data);

        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, FormEvent, string.Empty, string.Empty);
    }

    private void FormAlertHidden()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, FormEvent, string.Empty, string.Empty);
    }
    #endregion

    public void ShowComeBackAlert(Action onClose = null)
    {
        // In every close path the caller's onClose runs first, then the button state is refreshed,
        // then the matching event is logged. ShareText puts GetShareReward into the format
        // placeholder of its localized string.
        CampaignComeBackData data = new CampaignComeBackData
        {
            OnConfirm = () =>
            {
                if(onClose != null)
                {
                    onClose();
                }
                UpdateButtonState();
                ComeBackOkayClick();
            },
            OnCancel = () =>
            {
                if (onClose != null)
                {
                    onClose();
                }
                UpdateButtonState();
                ComeBackCloseClick();
            },
            OnHidden = () =>
            {
                if (onClose != null)
                {
                    onClose();
                }
                UpdateButtonState();
                ComeBackHidden();
            },
            titleText = GetLocalizedString("campaign_come_back_alert_title"),
            bodyText = GetLocalizedString("campaign_come_back_alert_body"),
            FollowText = GetLocalizedString("campaign_come_back_alert_body_follow"),
            ShareText = string.Format(GetLocalizedString("campaign_come_back_alert_body_share"), GetShareReward()),
            confirmButtonText = GetLocalizedString("done"),
            ShareButtonText = Localization.Instance.GetUpperCaseString("share")
        };

        AlertViewManagerNew.Instance.Show(m_campaignComeBackAlertPrefab, data);
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, ComeBackAlertEvent, string.Empty, string.Empty);
    }

    #region EVENT LOGS
    private void ComeBackOkayClick()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, ComeBackAlertEvent, "OkayButton", "");
    }

    private void ComeBackCloseClick()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, ComeBackAlertEvent, "CloseButton", "");
    }

    private void ComeBackHidden()
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, ComeBackAlertEvent, string.Empty, string.Empty);
    }
    #endregion
    /// <summary>
    /// With the form on, both callbacks go to the form alert. With it off, only onCancel is passed,
    /// and it runs on any close of the come-back alert.
    /// </summary>
    public void ShowDailyChallengeCompletedAlert(Action onConfirm, Action onCancel)
    {
        if(m_showFormAlert)
        {
            ShowFormAlert(onConfirm, onCancel);
        }
        else
        {
            ShowComeBackAlert(onCancel);
        }
    }

    #region helpers and stuff
    /// <summary>
    /// Keys get the current theme name and an underscore as a prefix when that name is not null or
    /// empty: with a theme named Foo, "done" becomes "Foo_done". upperCase picks
    /// GetUpperCaseString, which is the default, or GetString when false.
    /// </summary>
    public string GetLocalizedString(string key, bool upperCase = true)
    {
        string prefix = CampaignTheme().Name;
        if(!prefix.IsNullOrEmpty())
        {
            key = prefix + "_" + key;
        }
        return upperCase ? Localization.Instance.GetUpperCaseString(key) : Localization.Instance.GetString(key);
    }
    #endregion
}
