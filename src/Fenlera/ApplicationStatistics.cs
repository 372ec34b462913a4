using System;
using System.Globalization;
using UnityEngine;

namespace Fenlera
{
    /// <summary>
    /// Facts about the installation kept in PlayerPrefs. The first launch date is recorded the first
    /// time it is read, so the start of the app should read it once.
    /// </summary>
    public class ApplicationStatistics
    {
        private const string FIRST_LAUNCH_DATE_KEY = "ApplicationStatistics_FirstLaunchDate";

        private static readonly ApplicationStatistics s_instance = new ApplicationStatistics();

        public static ApplicationStatistics Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The local time of the first launch.
        /// </summary>
        public DateTime FirstLaunchDate
        {
            get
            {
                DateTime date;
                if (PlayerPrefs.HasKey(FIRST_LAUNCH_DATE_KEY) &&
                    DateTime.TryParse(PlayerPrefs.GetString(FIRST_LAUNCH_DATE_KEY), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                {
                    return date.ToLocalTime();
                }

                date = DateTime.Now;
                PlayerPrefs.SetString(FIRST_LAUNCH_DATE_KEY, date.ToString("o", CultureInfo.InvariantCulture));
                return date;
            }
        }
    }
}
