/*
 * Exposes build-wide settings from a ScriptableObject asset named "Environment" in a Resources
 * folder: the environment type, download URL, support email, logging and the Android store the app
 * came from. Instance loads the asset on first access and caches it in a static field.
 */
using UnityEngine;

namespace Syreza
{
    public class Environment : ScriptableObject 
    {
        [SerializeField]
        public EnvironmentType Type;

        [SerializeField]
        string m_downloadUrl;

        [SerializeField]
        string m_supportEmail;

        [SerializeField]
        public DebugLog Logging;

        [SerializeField]
        public AndroidStore AndroidInstalledFrom;

        public string DownloadUrl { get { return m_downloadUrl; } }
        public string SupportEmail { get { return m_supportEmail; } }

        private static Environment m_instance;
        public static Environment Instance
        {
            // If the asset is missing, Load returns null, nothing is cached and every access tries
            // loading again.
            get { return m_instance ?? (m_instance = (Environment)Resources.Load("Environment")); }
        }

        public static EnvironmentType CurrentEnvironmentType
        {
            get { return Instance.Type; }
        }
    }
}
