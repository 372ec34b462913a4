/*
 * Holds one server-configured cross-promotion popup, filled from JSON through its opted-in private
 * fields. It decides whether the popup may show: the inherited enable conditions must hold, and if
 * a RetryTime block is present, its retry time must have come.
 */
using UnityEngine;
using Newtonsoft.Json;
using Fenlera;

[JsonObject(MemberSerialization.OptIn)]
public class CrossPromoConfig : EnableConfig
{
    [JsonProperty("DownloadUrl")]
    private string m_downloadUrl;
    [JsonProperty("EventName")]
    private string m_eventName;
    [JsonProperty("PrefabName")]
    private string m_prefabName;
    [JsonProperty("BodyTextKey")]
    private string m_bodyTextKey;
    [JsonProperty("Reward")]
    private int? m_reward;
    [JsonProperty("RetryTime")]
    RetryConfig m_retryTime;

    public string DownloadUrl { get { return m_downloadUrl; } }
    public string EventName { get { return m_eventName; } }
    public string PrefabName { get { return m_prefabName; } }
    public string BodyTextKey { get { return m_bodyTextKey; } }
    public int? Reward { get { return m_reward; } }
    public RetryConfig RetryTime { get { return m_retryTime; } }

    /// <summary>
    /// With no RetryTime, the popup is allowed every time the enable conditions pass. A present
    /// RetryTime adds the IsTimeToRetry gate.
    /// </summary>
    public bool ShouldShowPopup()
    {
        if (IsEnabledAndHasMetConditions)
        {
            if (RetryTime == null || RetryTime.IsTimeToRetry())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing without RetryTime, so a dismissed popup with no retry block is eligible again
    /// on the next check.
    /// </summary>
    public void ScheduleNextTimeToRetry()
    {
        if (RetryTime != null)
        {
            RetryTime.ScheduleNextRetryTime();
        }
    }
}
