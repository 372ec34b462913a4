/*
 * Per-product settings that Newtonsoft deserializes from server JSON. The private fields are
 * filled through their JsonProperty names, and the JsonIgnore getters expose them read-only. A key
 * missing from the JSON leaves its field null, which is what HasOffer and HasBadge report.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class ProductConfig
{

    [JsonProperty("Label")]
    private string m_label;

    [JsonProperty("OfferConfig")]
    private OfferConfig m_offerConfig;

    [JsonProperty("BadgeConfig")]
    private BadgeConfig m_badgeConfig;

    [JsonIgnore]
    public string Label { get { return m_label; } }

    [JsonIgnore]
    public OfferConfig OfferConfig { get { return m_offerConfig; } }

    [JsonIgnore]
    public BadgeConfig BadgeConfig { get { return m_badgeConfig; } }

    public bool HasOffer()
    {
        return OfferConfig != null;
    }

    public bool HasBadge()
    {
        return BadgeConfig != null;
    }

    public override string ToString()
    {
        return string.Format("[ProductConfig] label: {0} HasOffer: {1} HasBadge: {2}",
            Label,
            OfferConfig,
            BadgeConfig);
    }
}
