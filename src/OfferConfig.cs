/*
 * Server JSON model for offer settings; a non-null ReplacementSku, even an empty one, marks a
 * replacement product.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class OfferConfig
{

    [JsonProperty("ReplacementSku")]
    private string m_replacementSku;

    [JsonIgnore]
    public string ReplacementSku { get { return m_replacementSku; } }

    [JsonIgnore]
    public bool IsReplacementProduct { get { return m_replacementSku != null; } }

}
