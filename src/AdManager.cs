/*
 * Connects the game to the AdSupport ad library for interstitials and rewarded videos, and turns
 * the library's callbacks into this class's own events, analytics logs and hint rewards. Setup
 * waits for a DavinciConnector.Settings message from the UniRx MessageBroker, then hands the ad
 * config JSON to AdSupport and preloads a rewarded video. Interstitial placements are picked by
 * board size, and rewarded videos use the "video" placement. Load and show paths first check
 * IsAdsEnabled, and the show methods raise their dismissed event at once when nothing can be
 * shown, so a caller waiting on that event carries on. The class registers with SystemLoader, and
 * StartLoad sets the flag that gates focus reloads and unsubscription.
 */
using System;
using UnityEngine;
using LANSAVANAdSupport;
using UniRx;
using Newtonsoft.Json;

using Fenlera;
using Syreza;

#pragma warning disable 612

/// <summary>
/// RequireComponent makes Unity add an AdStatistics to the same GameObject; Awake fetches it, and
/// the impression properties below read from it.
/// </summary>
[RequireComponent(typeof(AdStatistics))]
public class AdManager : Singleton<AdManager>, ILoadableSystem
{
    /// <summary>
    /// Raised when an interstitial closes, and also raised in place of one when the user is a payer
    /// or no interstitial can be shown.
    /// </summary>
    public event Action OnInterstitialDismissed;
    public event Action OnRewardedVideoLoaded;
    /// <summary>
    /// Raised when a rewarded video closes, or at once from TryToShowRewardedVideo when no video
    /// can be shown.
    /// </summary>
    public event Action OnRewardedVideoDismissed;
    /// <summary>
    /// Raised after the reward hints have been granted and the snackbar shown, not when the video
    /// closes.
    /// </summary>
    public event Action OnRewardedVideoReceivedReward;

    [SerializeField]
    private AlertViewNew m_rewardedVideoAlertPrefab;

    /// <summary>
    /// Placement last passed to Load or Show; LogInterstitialEvent reports this stored value, not
    /// the placement argument the SDK callbacks receive.
    /// </summary>
    private string m_logInterstitialEventPlacement;

    private AdStatistics m_adStatistics;

    /// <summary>
    /// Set only by StartLoad; gates the rewarded video reload on focus and the unsubscription in
    /// OnDestroy.
    /// </summary>
    bool _isLoaded;

    #region Config

    /// <summary>
    /// Get-only and initialized to false, so every path guarded by it takes its fallback branch: no
    /// loads, no shows, and IsRewardedVideoReady returns false.
    /// </summary>
    private bool IsAdsEnabled { get ; } = false;

    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        // Registers this object as an ILoadableSystem under the name "AdManager"; GetDependencies
        // lists Spitfire as its one dependency.
        Singleton<SystemLoader>.Instance.RegisterLoadable(this, "AdManager");
        m_adStatistics = GetComponent<AdStatistics>();
    }

    void Start()
    {
        // Each Settings message triggers a fresh read of Spitfire.Common.AdConfig; a null or empty
        // config skips Initialize, and a later message gets another chance.
        MessageBroker.Default.Receive<DavinciConnector.Settings>().Subscribe(
            settings => {
                string adConfig = Spitfire.Common.AdConfig;
                Debug.Log("AdConfig: " + adConfig);

                if (!string.IsNullOrEmpty(adConfig))
                {
                    Initialize(adConfig);
                }
            });

        // The SDK callbacks are hooked up whether or not initialization has happened; the handlers
        // log each event and forward some as this class's events.
        AdSupport.Interstitial.OnLoaded += InterstitialLoaded;
        AdSupport.Interstitial.OnShown += InterstitialShown;
        AdSupport.Interstitial.OnDismissed += InterstitialDismissed;
        AdSupport.Interstitial.OnClicked += InterstitialClicked;

        AdSupport.RewardedVideo.OnClosed += RewardedVideoClosed;
        AdSupport.RewardedVideo.OnLoaded += RewardedVideoLoaded;
        AdSupport.RewardedVideo.OnReceivedReward += RewardedVideoReceivedReward;
        AdSupport.RewardedVideo.OnShown += RewardedVideoShown;
    }

    void OnDestroy()
    {
        if (_isLoaded)
        {
            AdSupport.Interstitial.OnLoaded -= InterstitialLoaded;
            AdSupport.Interstitial.OnShown -= InterstitialShown;
            AdSupport.Interstitial.OnDismissed -= InterstitialDismissed;
            AdSupport.Interstitial.OnClicked -= InterstitialClicked;

            AdSupport.RewardedVideo.OnClosed -= RewardedVideoClosed;
            AdSupport.RewardedVideo.OnLoaded -= RewardedVideoLoaded;
            AdSupport.RewardedVideo.OnReceivedReward -= RewardedVideoReceivedReward;
            AdSupport.RewardedVideo.OnShown -= RewardedVideoShown;
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // On regaining focus after loading, re-requests a rewarded video when ads are on, the SDK
        // is initialized and the remote config enables rewarded videos; LoadRewardedVideo skips
        // the request if a video is already ready.
        if (focusStatus && _isLoaded)
        {
            if (IsAdsEnabled && AdSupport.IsInitialized && RewardedVideoConfig.GetConfig().IsEnabled)
            {
                // Update RewardedVideo if we're back from background
                LoadRewardedVideo();
            }
        }
    }

    #endregion

    #region AdSupport API

    private void Initialize(string jsonConfig)
    {
        if (IsAdsEnabled)
        {
            // The SDK gets the raw JSON config; the preload afterwards runs only when the rewarded
            // video config is enabled.
            AdSupport.Initialize(jsonConfig);

            if (RewardedVideoConfig.GetConfig().IsEnabled)
            {
                // Preload RewardedVideo
                LoadRewardedVideo();
            }
        }
    }

    public static void LogAdTrackingSetting()
    {
    }

    /// <summary>
    /// Requests an interstitial ahead of showing it. Payers never load one; a size outside 2 to 8
    /// gives a null placement and returns; a placement that is already ready is not reloaded; and
    /// IsTimeForPlacement, called with false, must allow it before the placement is stored and a
    /// "load" event logged.
    /// </summary>
    public void LoadInterstitial(int boardSize)
    {
        if (Singleton<UserProperties>.Instance.IsPayer)
        {
            Debug.Log("User is a payer, not loading interstitial");
            return;
        }

        if (IsAdsEnabled)
        {
            string placementName = GetPlacementNameForBoardSize(boardSize);
            if (string.IsNullOrEmpty(placementName))
            {
                return;
            }

            if (AdSupport.Interstitial.IsReady(placementName))
            {
                return;
            }

            if (AdSupport.Interstitial.IsTimeForPlacement(placementName, false))
            {
                m_logInterstitialEventPlacement = placementName;
                LogInterstitialEvent("load");
                AdSupport.Interstitial.Load(placementName);
            }
        }
    }

    /// <summary>
    /// Shows an interstitial only when IsTimeForPlacement (called with true) allows it and one is
    /// ready. Every other path, payers included, raises OnInterstitialDismissed at once. Example:
    /// board size 4 maps to "board_4x4"; if that is not ready, the dismiss event fires right away.
    /// </summary>
    public void TryToShowInterstitial(int boardSize)
    {
        if (Singleton<UserProperties>.Instance.IsPayer)
        {
            Debug.Log("User is a payer, not trying to show interstitial");
            TriggerOnInterstitialDismissed();
            return;
        }

        if (IsAdsEnabled)
        {
            string placementName = GetPlacementNameForBoardSize(boardSize);

            if (AdSupport.Interstitial.IsTimeForPlacement(placementName, true) && AdSupport.Interstitial.IsReady(placementName))
            {
                // Stored before Show so the shown, clicked and dismissed callbacks log this
                // placement.
                m_logInterstitialEventPlacement = placementName;
                AdSupport.Interstitial.Show(placementName);
                return;
            }
        }

        TriggerOnInterstitialDismissed();
    }

    /// <summary>
    /// Requests the "video" placement unless one is already ready, logging "request" first;
    /// RewardedVideoClosed calls this again to preload the next video.
    /// </summary>
    public void LoadRewardedVideo()
    {
        if (IsAdsEnabled)
        {
            string placementName = "video";
            if (!AdSupport.RewardedVideo.IsReady(placementName))
            {
                LogRewardedVideoEvent("request", placementName);
                AdSupport.RewardedVideo.Load(placementName);
            }
        }
    }

    /// <summary>
    /// When a video is shown, OnRewardedVideoDismissed comes later through RewardedVideoClosed;
    /// otherwise it is raised here at once.
    /// </summary>
    public void TryToShowRewardedVideo()
    {
        if (IsAdsEnabled)
        {
            string placementName = "video";
            if (AdSupport.RewardedVideo.IsReady(placementName))
            {
                AdSupport.RewardedVideo.Show(placementName);
                return;
            }
        }

        TriggerOnRewardedVideoDismissed();
    }

    public bool IsRewardedVideoReady()
    {
        if (IsAdsEnabled)
        {
            string placementName = "video";
            return AdSupport.RewardedVideo.IsReady(placementName);
        }

        return false;
    }

    /// <summary>
    /// Asks the SDK directly, without the IsAdsEnabled or payer checks that the load and show paths
    /// use.
    /// </summary>
    public bool IsInterstitialReady(int boardSize)
    {
        string placementName = GetPlacementNameForBoardSize(boardSize);
        return AdSupport.Interstitial.IsReady(placementName);
    }

    #endregion

    #region Specific Ad Options

    /// <summary>
    /// Shows the alert offering a free hint for watching a video, wires its confirm, cancel and
    /// hidden callbacks to the handlers below, and logs GuiShown only when the current view is a
    /// WBViewController.
    /// </summary>
    public void ShowRewardedVideoAlert()
    {
        Localization localization = Singleton<Localization>.Instance;

        MessageChoiceAlertData data = new MessageChoiceAlertData();

        // Things you supply
        data.OnConfirm = OnAlertConfirmClick;
        data.OnCancel = OnAlertCancelClick;
        data.OnHidden = OnAlertHidden;

        data.titleText = localization.GetUpperCaseString("free_hint");
        data.confirmButtonText = localization.GetUpperCaseString("watch_video");
        data.cancelButtonText = localization.GetUpperCaseString("maybe_later");

        Singleton<AlertViewManagerNew>.Instance.Show(m_rewardedVideoAlertPrefab, data);

    	// Log Pop up window below board with buttons/options to watch video or not watch to get a hint
        if (NavigationManager.Instance.CurrentView is WBViewController viewController)
        {
			Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiShown, viewController.Screen.ToString(), "RewardedVideoPopup");
        }
    }

    /// <summary>
    /// If no video is ready, TryToShowRewardedVideo raises the dismissed event before the "Watch"
    /// interaction is logged.
    /// </summary>
    void OnAlertConfirmClick()
    {
        // User wants to watch a video
        TryToShowRewardedVideo();

        if (NavigationManager.Instance.CurrentView is WBViewController viewController)
        {
			Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, viewController.Screen.ToString(), "RewardedVideoPopup", "Watch");
        }
    }

    void OnAlertCancelClick()
    {
        // User doesn't want to watch a video; log this
        if (NavigationManager.Instance.CurrentView is WBViewController viewController)
        {
			Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, viewController.Screen.ToString(), "RewardedVideoPopup", "Cancel");
        }
    }

    void OnAlertHidden()
    {
        if (NavigationManager.Instance.CurrentView is WBViewController viewController)
        {
			Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiLeft, viewController.Screen.ToString(), "RewardedVideoPopup");
        }
    }

    /// <summary>
    /// Counts one rewarded video impression in AdStatistics, which restarts the count on a new day
    /// and saves it.
    /// </summary>
    void IncrementImpression()
    {
        m_adStatistics.IncrementImpression();
    }

    /// <summary>
    /// RewardedVideoConfig.HasExceededMaxImpressions compares this against MaxImpressions to stop
    /// popup offers.
    /// </summary>
    public int ImpressionsToday
    {
        get { return m_adStatistics.ImpressionsToday; }
    }

    public DateTime LastImpression
    {
        get { return m_adStatistics.LastImpression; }
    }

    #endregion

    #region Utility

    /// <summary>
    /// Maps board sizes 2 to 8 to placement names, e.g. 3 to "board_3x3"; any other size returns
    /// null, which LoadInterstitial treats as no placement.
    /// </summary>
    string GetPlacementNameForBoardSize(int size)
    {
        switch (size)
        {
            case 2:
                return "board_2x2";
            case 3:
                return "board_3x3";
            case 4:
                return "board_4x4";
            case 5:
                return "board_5x5";
            case 6:
                return "board_6x6";
            case 7:
                return "board_7x7";
            case 8:
                return "board_8x8";
        }

        return null;
    }

    #endregion

    #region Triggers

    void TriggerOnInterstitialDismissed()
    {
        if (OnInterstitialDismissed != null)
        {
            OnInterstitialDismissed();
        }
    }

    void TriggerOnRewardedVideoLoaded()
    {
        if (OnRewardedVideoLoaded != null)
        {
            OnRewardedVideoLoaded();
        }
    }

    void TriggerOnRewardedVideoDismissed()
    {
        if (OnRewardedVideoDismissed != null)
        {
            OnRewardedVideoDismissed();
        }
    }

    #endregion

    #region Ad Event Handlers

    /// <summary>
    /// Logs under the "interstitial" category with the stored placement, i.e. whichever placement
    /// was last loaded or shown.
    /// </summary>
    void LogInterstitialEvent(string action)
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "interstitial", action, m_logInterstitialEventPlacement);
    }

    void LogRewardedVideoEvent(string action, string placement)
    {
        Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "rewardedvideo", action, placement);
    }

    #region Interstitial Handling

    void InterstitialLoaded(string placement)
    {
        Debug.Log("Interstitial for placement <" + placement + "> loaded");
        LogInterstitialEvent("loaded");
    }

    void InterstitialShown(string placement)
    {
        Debug.Log("Interstitial for placement <" + placement + "> shown");
        LogInterstitialEvent("shown");
    }

    void InterstitialDismissed(string placement)
    {
        Debug.Log("Interstitial for placement <" + placement + "> dismissed");
        TriggerOnInterstitialDismissed();

        LogInterstitialEvent("dismissed");
    }

    void InterstitialClicked(string placement)
    {
        Debug.Log("Interstitial for placement <" + placement + "> clicked");
        LogInterstitialEvent("clicked");
    }

    #endregion

    #region Rewarded Video Handling

    /// <summary>
    /// Closing notifies listeners, logs, then requests the next video so one can be ready for the
    /// following offer.
    /// </summary>
    void RewardedVideoClosed(string placement)
    {
        Debug.Log("Rewarded video for placement <" + placement + "> closed");

        TriggerOnRewardedVideoDismissed();

        LogRewardedVideoEvent("closed", placement);

        // Preload next video
        LoadRewardedVideo();
    }

    void RewardedVideoLoaded(string placement)
    {
        Debug.Log("Rewarded video for placement <" + placement + "> loaded");
        TriggerOnRewardedVideoLoaded();

        LogRewardedVideoEvent("loaded", placement);
    }

    /// <summary>
    /// Grants RewardAmount hints with source "rewarded_video", shows a snackbar with the same
    /// amount, raises OnRewardedVideoReceivedReward, then logs "rewarded". The amount comes from
    /// the remote config at reward time, not from the SDK's reward data.
    /// </summary>
    void RewardedVideoReceivedReward(RewardedVideoManager.RewardedVideoData rewardedVideoData)
    {
        string placement = rewardedVideoData.Placement;

        Debug.Log("Rewarded video for placement <" + placement + "> received reward: " + rewardedVideoData.ToString());

        RewardedVideoConfig config = RewardedVideoConfig.GetConfig();
        int rewardAmount = config.RewardAmount;

        Spitfire.WordBrainMethods.GiveHints(rewardAmount, "rewarded_video");

        SnackbarHelper.ShowNewHintsEarned(rewardAmount);

        if (OnRewardedVideoReceivedReward != null)
        {
            OnRewardedVideoReceivedReward();
        }

        // Log awarding of hint(s)
        LogRewardedVideoEvent("rewarded", placement);
    }

    /// <summary>
    /// Only shown rewarded videos count toward the daily impression total; interstitial handlers do
    /// not call IncrementImpression.
    /// </summary>
    void RewardedVideoShown(string placement)
    {
        Debug.Log("Rewarded video for placement <" + placement + "> shown");

        IncrementImpression();

        LogRewardedVideoEvent("shown", placement);
    }

    #endregion

    #endregion

    #region ILoadableSystem Members

    public bool IsLoaded()
    {
        return _isLoaded;
    }

    /// <summary>
    /// No loading work is done here; marking the system loaded enables focus reloads and the
    /// unsubscription in OnDestroy.
    /// </summary>
    public void StartLoad()
    {
        _isLoaded = true;
    }

    /// <summary>
    /// This class reads Spitfire.Common and Spitfire.DavinciEvents, and Spitfire is its one listed
    /// dependency.
    /// </summary>
    public ILoadableSystem[] GetDependencies()
    {
        return new ILoadableSystem[] { Singleton<Spitfire>.Instance };
    }

    #endregion
}
