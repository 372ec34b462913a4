/*
 * Holds the challenge settings read from JSON. Under opt-in serialization only the five private
 * fields marked JsonProperty are filled, using the JSON names shown, and the public properties
 * expose them read-only.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ChallengeConfig
{
    [JsonProperty("IsEnabled")]
    private bool m_enabled;

    [JsonProperty("TotalCollectables")]
    private int m_totalCollectables;

    [JsonProperty("CollectionDate")]
    private DateTime m_collectionDate;

    [JsonProperty("ShareReward")]
    private int m_shareReward;

    /// <summary>
    /// CampaignManager multiplies the stamp count by this and rounds the product up to get the
    /// number of hints.
    /// </summary>
    [JsonProperty("CollectableToHintModifier")]
    private float m_collectableToHintModifier;

    public bool IsEnabled
    {
        get
        {
            return m_enabled;
        }
    }

    public int TotalCollectables
    {
        get
        {
            return m_totalCollectables;
        }
    }

    public DateTime CollectionDate
    {
        get
        {
            return m_collectionDate;
        }
    }

    public int ShareReward
    {
        get
        {
            return m_shareReward;
        }
    }

    public float CollectableToHintModifier
    {
        get
        {
            return m_collectableToHintModifier;
        }
    }
}
