using System;
using Newtonsoft.Json;

namespace Fenlera
{
    /// <summary>
    /// A local notification of the client settings, fired MinuteDelay minutes after it is
    /// scheduled: { "Enabled": true, "Conditions": [ ... ], "MinuteDelay": 1440 }
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class LocalNotificationConfig : EnableDelayConfig
    {
        /// <summary>
        /// Enabled and every condition met.
        /// </summary>
        public bool IsEnabled
        {
            get { return IsEnabledAndHasMetConditions; }
        }

        /// <summary>
        /// Now plus MinuteDelay, in local time.
        /// </summary>
        public DateTime GetFireDate()
        {
            return DateTime.Now.AddMinutes(MinuteDelay);
        }
    }
}
