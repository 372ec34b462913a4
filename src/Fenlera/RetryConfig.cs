using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// A wait before something is offered again, kept in PlayerPrefs under "RetryConfig_" + Id:
    /// { "Id": "CrossPromoRetry", "Minutes": 1440 }
    /// It is time to retry until a retry is scheduled, and again once Minutes have passed since.
    /// Configs with the same Id share their retry time.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class RetryConfig
    {
        private const string PREFS_KEY_PREFIX = "RetryConfig_";

        [JsonProperty("Id")]
        private string m_id;

        [JsonProperty("Minutes")]
        private int m_minutes;

        private string PrefsKey
        {
            get
            {
                if (string.IsNullOrEmpty(m_id))
                {
                    Debug.LogWarning("[RetryConfig] No Id; using the shared default key");
                    return PREFS_KEY_PREFIX + "Default";
                }
                return PREFS_KEY_PREFIX + m_id;
            }
        }

        public bool IsTimeToRetry()
        {
            string key = PrefsKey;
            if (!PlayerPrefs.HasKey(key))
            {
                return true;
            }

            DateTime retryTime;
            if (!DateTime.TryParse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out retryTime))
            {
                return true;
            }
            return DateTime.Now >= retryTime.ToLocalTime();
        }

        /// <summary>
        /// The next retry is Minutes from now.
        /// </summary>
        public void ScheduleNextRetryTime()
        {
            DateTime retryTime = DateTime.Now.AddMinutes(m_minutes);
            PlayerPrefs.SetString(PrefsKey, retryTime.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
