/*
 * Reads the list of cross-promotion popups from the "CrossPromoPopups" client property. A fresh
 * instance with null Popups is passed as the default, and TryShowPopup checks for null before
 * looping.
 */
using UnityEngine;
using Newtonsoft.Json;
using Fenlera;

[JsonObject(MemberSerialization.OptIn)]
public class CrossPromoPopupConfig
{
    [JsonProperty("Popups")]
    private CrossPromoConfig[] m_popups;

    public CrossPromoConfig[] Popups { get { return m_popups; } }

    public static CrossPromoPopupConfig GetConfig()
    {
        return Spitfire.Common.GetClientProperty<CrossPromoPopupConfig>("CrossPromoPopups", new CrossPromoPopupConfig());
    }
}
