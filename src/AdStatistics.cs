/*
 * Keeps a daily count of ad impressions and the time of the last one, stored as JSON in
 * PlayerPrefs under "adStatistics". Data is loaded in Awake, the count is cleared when a new day
 * starts, and it is saved on each impression and on every focus change.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using UniRx;

public class AdStatistics : MonoBehaviour
{
    private AdStatisticsData data;
    private string prefsKey = "adStatistics";

    void Awake()
    {
        LoadData();
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            // Reset the ImpressionsToday field for any new day
            if (data.LastImpression.DayOfYear != DateTime.Now.DayOfYear)
            {
                data.ImpressionsToday = 0;
            }

            SaveData();
        }
        else
        {
            SaveData();
        }
    }

    public void IncrementImpression()
    {
        // The first view on a new day starts the day's count over.
        if (data.LastImpression.DayOfYear != DateTime.Now.DayOfYear)
        {
            data.ImpressionsToday = 0;
        }
        data.ImpressionsToday++;
        data.LastImpression = DateTime.Now;

        SaveData();
    }

    public int ImpressionsToday
    {
        get { return data.ImpressionsToday; }
    }

    public DateTime LastImpression
    {
        get { return data.LastImpression; }
    }

    /// <summary>
    /// With no saved key, a fresh AdStatisticsData starts at zero impressions and a default
    /// DateTime.
    /// </summary>
    void LoadData()
    {
        if (PlayerPrefs.HasKey(prefsKey))
        {
            string json = PlayerPrefs.GetString(prefsKey);
            data = JsonConvert.DeserializeObject<AdStatisticsData>(json);
        }
        else
        {
            data = new AdStatisticsData();
        }
    }

    void SaveData()
    {
        string json = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(prefsKey, json);
        PlayerPrefs.Save();
    }

    [Serializable]
    class AdStatisticsData
    {
        public DateTime LastImpression;
        public int ImpressionsToday;
    }
}
