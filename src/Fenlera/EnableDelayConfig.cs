using System;
using Newtonsoft.Json;

namespace Fenlera
{
    /// <summary>
    /// An EnableConfig with a delay in minutes:
    /// { "Enabled": true, "Conditions": [ ... ], "MinuteDelay": 3 }
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableDelayConfig : EnableConfig
    {
        [JsonProperty("MinuteDelay")]
        private int m_minuteDelay;

        public int MinuteDelay
        {
            get { return m_minuteDelay; }
        }
    }
}
