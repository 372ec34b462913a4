/*
 * Holds the remote "RewardedVideos" client property and answers where rewarded video offers may
 * appear. Json.NET fills the private fields through their JsonProperty names, and an entry missing
 * from the JSON leaves its field null. Each button and popup check needs the master Enabled entry
 * plus its own entry to be present, enabled and meeting its conditions, and the popup checks also
 * need the daily impression cap not yet reached.
 */
using System;
using Fenlera;
using Newtonsoft.Json;

[Serializable]
public class RewardedVideoConfig
{
    [JsonProperty("Enabled")]
    EnableConfig m_enabled;

    [JsonProperty("Reward")]
    CurrencyConfig m_reward;

    [JsonProperty("MaxImpressions")]
    IntConfig m_maxImpressions;

    [JsonProperty("MainButton")]
    EnableConfig m_mainButton;

    [JsonProperty("LevelListButton")]
    EnableConfig m_levelListButton;

    [JsonProperty("PackListButton")]
    EnableConfig m_packListButton;

    [JsonProperty("BoardButton")]
    EnableConfig m_boardButton;

    [JsonProperty("PackCompleteButton")]
    EnableConfig m_packCompleteButton;

    [JsonProperty("GameCompleteButton")]
    EnableConfig m_gameCompleteButton;

    [JsonProperty("CreatePuzzleButton")]
    EnableConfig m_createPuzzleButton;

    [JsonProperty("PuzzleCreatedButton")]
    EnableConfig m_puzzleCreatedButton;

    [JsonProperty("BoardPopupHints")]
    EnableDelayConfig m_boardPopupHints;

    [JsonProperty("BoardPopupStuck")]
    EnableDelayConfig m_boardPopupStuck;

    [JsonProperty("StorePopupNoPurchase")]
    EnableConfig m_storePopupNoPurchase;

    [JsonProperty("CountdownTimer")]
    IntConfig m_countdownTimer;

    [JsonProperty("LocalNotification")]
    LocalNotificationConfig m_localNotification;

    /// <summary>
    /// A missing "Enabled" entry means rewarded videos are off, which also turns off every
    /// ShouldShow and CanUse check.
    /// </summary>
    public bool IsEnabled
    {
        get { return m_enabled != null && m_enabled.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowMainButton
    {
        get { return IsEnabled && m_mainButton != null && m_mainButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowLevelListButton
    {
        get { return IsEnabled && m_levelListButton != null && m_levelListButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowPackListButton
    {
        get { return IsEnabled && m_packListButton != null && m_packListButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowBoardButton
    {
        get { return IsEnabled && m_boardButton != null && m_boardButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowPackCompleteButton
    {
        get { return IsEnabled && m_packCompleteButton != null && m_packCompleteButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowGameCompleteButton
    {
        get { return IsEnabled && m_gameCompleteButton != null && m_gameCompleteButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowCreatePuzzleButton
    {
        get { return IsEnabled && m_createPuzzleButton != null && m_createPuzzleButton.IsEnabledAndHasMetConditions; }
    }

    public bool ShouldShowPuzzleCreatedButton
    {
        get { return IsEnabled && m_puzzleCreatedButton != null && m_puzzleCreatedButton.IsEnabledAndHasMetConditions; }
    }

    /// <summary>
    /// Popup offers, unlike the buttons, stop once today's impression count reaches MaxImpressions.
    /// </summary>
    public bool CanUseBoardPopupHints
    {
        get { return IsEnabled && !HasExceededMaxImpressions && m_boardPopupHints != null && m_boardPopupHints.IsEnabledAndHasMetConditions; }
    }

    public bool CanUseBoardPopupStuck
    {
        get { return IsEnabled && !HasExceededMaxImpressions && m_boardPopupStuck != null && m_boardPopupStuck.IsEnabledAndHasMetConditions; }
    }

    public bool CanUseStorePopupNoPurchase
    {
        get { return IsEnabled && !HasExceededMaxImpressions && m_storePopupNoPurchase != null && m_storePopupNoPurchase.IsEnabledAndHasMetConditions; }
    }

    /// <summary>
    /// A missing MaxImpressions entry means no cap. Otherwise the cap is reached at equality: with
    /// Value 3, the third shown video makes ImpressionsToday 3 and this returns true.
    /// </summary>
    public bool HasExceededMaxImpressions
    {
        get
        {
            if (m_maxImpressions != null &&
                AdManager.Instance.ImpressionsToday >= m_maxImpressions.Value)
            {
                return true;
            }

            return false;
        }
    }

    public bool HasLocalNotification
    {
        get { return IsEnabled && m_localNotification != null && m_localNotification.IsEnabled; }
    }

    /// <summary>
    /// Requires the LocalNotification entry; HasLocalNotification tests for it together with the
    /// master switch.
    /// </summary>
    public DateTime NotificationFireDate
    {
        get { return m_localNotification.GetFireDate(); }
    }

    /// <summary>
    /// Requires the Reward entry; AdManager reads it in RewardedVideoReceivedReward to grant hints.
    /// </summary>
    public int RewardAmount
    {
        get { return m_reward.Value; }
    }

    /// <summary>
    /// Requires the BoardPopupHints entry to be present.
    /// </summary>
    public int BoardPopupHintMinuteDelay
    {
        get { return m_boardPopupHints.MinuteDelay; }
    }

    /// <summary>
    /// A zero or negative value counts as no countdown; CountdownTime reads the value with no null
    /// check.
    /// </summary>
    public bool HasCountdownTime
    {
        get { return m_countdownTimer != null && m_countdownTimer.Value > 0; }
    }

    public int CountdownTime
    {
        get { return m_countdownTimer.Value; }
    }

    /// <summary>
    /// Fetched on every call rather than cached in this class; the new instance passed in has every
    /// field null, so if it is the one returned, IsEnabled and every check built on it are false.
    /// </summary>
    public static RewardedVideoConfig GetConfig()
    {
        return Spitfire.Common.GetClientProperty("RewardedVideos", new RewardedVideoConfig());
    }
}
