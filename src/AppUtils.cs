using UnityEngine;

/// <summary>
/// Device and build facts the server calls send.
/// </summary>
public static class AppUtils
{
    public static RuntimePlatform Platform
    {
        get { return Application.platform; }
    }

    public static string GetVersion()
    {
        return Application.version;
    }

    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// The advertising id of the device; this build uses the device's unique id.
    /// </summary>
    public static string GetAdvertisingIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Opens the installed app with that package name; false when it is not installed.
    /// </summary>
    public static bool OpenApp(string packageName)
    {
        using (AndroidJavaClass plugin = new AndroidJavaClass("com.fenlera.social.SocialPlugin"))
        {
            return plugin.CallStatic<bool>("openApp", packageName);
        }
    }

    /// <summary>
    /// The phone's locale as language_COUNTRY, e.g. en_US.
    /// </summary>
    public static string GetPhoneLocale()
    {
        return System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_');
    }
}
