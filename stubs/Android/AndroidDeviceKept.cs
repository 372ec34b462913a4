// Stand-in for the Android device (continued): granted permissions are kept on the device (a file
// in the data folder), so a restart finds them granted.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class AndroidDevice
    {
        private static string GrantsFile
        {
            get { return Path.Combine(Application.persistentDataPath, "device_permissions"); }
        }

        private static bool IsGranted(string permission)
        {
            return s_granted.Contains(permission) || (File.Exists(GrantsFile) && File.ReadAllLines(GrantsFile).Contains(permission));
        }

        private static void KeepGrant(string permission)
        {
            s_granted.Add(permission);
            File.AppendAllLines(GrantsFile, new[] { permission });
        }
    }
}
