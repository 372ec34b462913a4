/*
 * Holds the cross-promotion button's server settings: a MainButton enable block and an optional
 * client A/B test. A missing MainButton counts as disabled, and a missing test block means no
 * test.
 */
using UnityEngine;
using Newtonsoft.Json;
using Fenlera;
[System.Serializable]
public class WBTCrossPromoConfig
{
    [JsonProperty("MainButton")]
    EnableConfig m_mainButton;

    [JsonProperty("ClientABTest")] 
    ClientABTestConfig m_clientABTest;

    public bool IsEnabledInServer { get { return m_mainButton != null && m_mainButton.IsEnabledAndHasMetConditions; } }
    public bool HasABTest { get { return m_clientABTest != null; } }
    public ClientABTestConfig ABTest { get { return m_clientABTest; } }
}
