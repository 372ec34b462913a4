// Stand-in for the Android device behind the engine's AndroidJavaClass/AndroidJavaObject: the
// calls the game makes (the activity's native keyboard, the permission plugin, local
// notifications, installed apps, sharing) are answered by AndroidDevice, which the start program
// drives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        internal readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.Handle(m_className, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)(AndroidDevice.Handle(m_className, methodName, args) ?? default(T));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.Handle(m_className, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)(AndroidDevice.Handle(m_className, methodName, args) ?? default(T));
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(AndroidDevice.Handle(m_className, fieldName, new object[0]) ?? default(T));
        }

        public T Get<T>(string fieldName)
        {
            return GetStatic<T>(fieldName);
        }

        public void Dispose()
        {
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>
    /// The device: its native keyboard and its permissions (none granted at first; a request is
    /// granted, kept, and answered on the object that asked).
    /// </summary>
    public static partial class AndroidDevice
    {
        private static readonly HashSet<string> s_granted = new HashSet<string>();

        /// <summary>The object and methods the open native keyboard sends its text to, or null.</summary>
        public static string KeyboardTarget { get; private set; }
        private static string s_textMethod;
        private static string s_sendMethod;

        /// <summary>The local notifications scheduled: delay in milliseconds, title and text.</summary>
        public static List<(long delayMs, string title, string text)> Notifications { get; } = new List<(long, string, string)>();

        /// <summary>The apps installed on the device, by package name.</summary>
        public static HashSet<string> InstalledApps { get; } = new HashSet<string>();

        /// <summary>What was shared: the app's package and the text.</summary>
        public static List<(string app, string text)> Shares { get; } = new List<(string, string)>();

        /// <summary>Whether a grant request is accepted.</summary>
        public static bool GrantsPermissions { get; set; } = true;

        internal static void Reset()
        {
            s_granted.Clear();
            KeyboardTarget = null;
            GrantsPermissions = true;
            Notifications.Clear();
            Shares.Clear();
            InstalledApps.Clear();
            InstalledApps.Add("com.twitter.android");
            InstalledApps.Add("com.facebook.katana");
        }

        internal static object Handle(string className, string member, object[] args)
        {
            Debug.Log("Android: " + className + "." + member + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")");
            switch (member)
            {
                case "currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                case "showKeyboard":
                    KeyboardTarget = (string)args[3];
                    s_textMethod = (string)args[4];
                    s_sendMethod = (string)args[5];
                    return null;
                case "hideKeyboard":
                    KeyboardTarget = null;
                    return null;
                case "hasPermission":
                    return IsGranted((string)args[0]);
                case "scheduleNotification":
                    Notifications.Add(((long)args[0], (string)args[1], (string)args[2]));
                    return null;
                case "isAppInstalled":
                    return InstalledApps.Contains((string)args[0]);
                case "shareText":
                    Shares.Add(((string)args[0], (string)args[1]));
                    return InstalledApps.Contains((string)args[0]);
                case "openApp":
                    return InstalledApps.Contains((string)args[0]);
                case "grantPermission":
                    RequestPermission((string)args[0]);
                    return null;
            }
            return null;
        }

        private static void RequestPermission(string permission)
        {
            if (GrantsPermissions)
            {
                KeepGrant(permission);
            }
            string answer = GrantsPermissions ? "OnPermissionGranted" : "OnPermissionDenied";
            foreach (GameObject go in GameObject.AllLoaded().Where(g => g.m_components.OfType<MonoBehaviour>().Any(c => Lifecycle.Find(c.GetType(), answer, 1) != null)).ToList())
            {
                go.SendMessage(answer, permission, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>The keyboard types the text and sends it; false when no keyboard is open.</summary>
        public static bool Type(string text)
        {
            string target = KeyboardTarget;
            GameObject receiver = target == null ? null : GameObject.Find(target);
            if (receiver == null)
            {
                return false;
            }
            receiver.SendMessage(s_textMethod, text, SendMessageOptions.DontRequireReceiver);
            receiver.SendMessage(s_sendMethod, SendMessageOptions.DontRequireReceiver);
            return true;
        }
    }
}
