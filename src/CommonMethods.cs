/*
 * Reads server-supplied client settings and exposes them as typed lookups. ReadClientSettings runs
 * at login. It fetches the settings for the current player, using an ad config id picked by the
 * production flag, then persists them and publishes them on the MessageBroker. Every getter
 * rebuilds a key/value view from the persisted copy, so values change as soon as a newer copy is
 * stored. Each GetClientProperty overload returns the caller's default when persistence, the
 * settings or the key are missing.
 */
using System;
using System.Collections.Generic;
using DavinciConnector;
using Fenlera;
using Newtonsoft.Json;
using UnityEngine;
using UniRx;

public class CommonMethods
{
    const string CLIENT_SETTINGS_KEY = "client_settings";
    const string PRODUCTION_ADCONFIG_ID = "android-581bfa38";
    const string STAGING_ADCONFIG_ID = "android-e3507757";

    public void InitOnLogin()
    {
        ReadClientSettings();
    }

    /// <summary>
    /// Parses the stored string with int.Parse, so a value that is present but not numeric throws
    /// FormatException instead of falling back to the default.
    /// </summary>
    public int GetClientProperty(string key, int def)
    {
     
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return int.Parse(properties[key]);
        }
        return def;
    }

    /// <summary>
    /// Nullable variant: callers can pass null as the default to tell a missing key apart from any
    /// number.
    /// </summary>
    public int? GetClientProperty(string key, int? def)
    {
     
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return int.Parse(properties[key]);
        }
        return def;
    }

    public string GetClientProperty(string key, string def)
    {
     
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return properties[key];
        }
        return def;
    }

    /// <summary>
    /// Looks first for a platform-qualified key such as "x@ios", then the plain key, and
    /// deserializes the stored string as JSON into T; on other platforms only the plain key is
    /// tried. Example: on Android with both "x@android" and "x" stored, the Android value wins.
    /// Calls with an int, int?, string, int[], string[] or bool default bind to the non-generic
    /// overloads, which ignore platform keys.
    /// </summary>
    public T GetClientProperty<T>(string key, T def = default(T))
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null)
        {
            string platformKey = key;
            if(AppUtils.Platform == RuntimePlatform.Android) {
                platformKey = key + "@android";
            } else if (AppUtils.Platform == RuntimePlatform.IPhonePlayer) {
                platformKey = key + "@ios";
            } else if (AppUtils.Platform == RuntimePlatform.WebGLPlayer) {
                platformKey = key + "@webgl";
            }

            if (properties.ContainsKey(platformKey))
            {
                return JsonConvert.DeserializeObject<T>(properties[platformKey]);
            }

            if (properties.ContainsKey(key))
            {
                return JsonConvert.DeserializeObject<T>(properties[key]);
            }
        }
        return def;
    }

    public int[] GetClientProperty(string key, int[] def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            List<int> ints = new List<int>();
            // Splits on commas and keeps empty entries, so "1,2,3" gives {1,2,3}, while "1,,3" or
            // an empty value makes int.Parse throw.
            foreach (string value in properties[key].Split(new string[] { "," }, StringSplitOptions.None))
            {
                ints.Add(int.Parse(value));
            }
            return ints.ToArray();
        }
        return def;
    }

    public string[] GetClientProperty(string key, string[] def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            // Same split without parsing: "a,,b" yields three elements, the middle one empty.
            return properties[key].Split(new string[] { "," }, StringSplitOptions.None);
        }
        return def;
    }

    public bool GetClientProperty(string key, bool def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
            // for other text.
            return Convert.ToBoolean(properties[key]);
        }
        return def;
    }

    /// <summary>
    /// Built anew on each access; entries that are null or have a null or empty key are skipped. A
    /// null return means there are no usable settings, which the getters treat like a missing key.
    /// </summary>
    public Dictionary<string, string> ClientProperties
    {
        get
        {
            if (Spitfire.Persistence == null)
            {
                return null;
            }
            Settings settings = Spitfire.Persistence.Get<Settings>(CLIENT_SETTINGS_KEY, null);
            if (settings == null || settings.properties == null)
            {
                Debug.Log("Common - No persisted client settings");
                return null;
            }
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach(var property in settings.properties)
            {
                if(property == null || string.IsNullOrEmpty(property.key))
                {
                    continue;
                }
                properties.Add(property.key, property.value);
            }
            return properties;
        }
    }

    /// <summary>
    /// Returns null when no settings are stored, otherwise the persisted campaign list as it is.
    /// </summary>
    public List<Settings.BannerCampaign> BannerCampaigns {
        get {
            Settings settings = Spitfire.Persistence.Get<Settings>(CLIENT_SETTINGS_KEY, null);
            if (settings == null)
            {
                Debug.Log("Common - No persisted client settings");
                return null;
            }
            return settings.bannerCampaigns;
        }
    }

    public string AdConfig
    {
        get
        {
            Settings settings = Spitfire.Persistence.Get<Settings>(CLIENT_SETTINGS_KEY, null);
            if (settings == null)
            {
                Debug.Log("Common - No persisted client settings");
                return null;
            }
            return settings.adConfig;
        }
    }

    public void ReadClientSettings()
    {
        // On error nothing is stored or published, so the previously persisted settings stay in
        // effect.
        Spitfire.QueueExecutor.QueueRequest<Settings>(new RequestSettings { user = Spitfire.UserMethods.Player,adConfigId = Singleton<Spitfire>.Instance.UseProduction ? PRODUCTION_ADCONFIG_ID: STAGING_ADCONFIG_ID},
        (settings, error) =>
        {
            if (error == null)
            {
                Spitfire.Persistence.Put(CLIENT_SETTINGS_KEY, settings);
                // Publishing the Settings object lets subscribers react to a fresh copy without
                // polling persistence.
                MessageBroker.Default.Publish(settings);
                return;
            }
        });
    }

}
