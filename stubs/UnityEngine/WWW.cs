// Stand-in for the engine's WWW download: a local file (file:// or a path) loads, anything else
// fails as the device would offline; EscapeURL escapes like the engine (spaces as '+').
using System;
using System.IO;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            string path = url != null && url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
                texture = new Texture2D();
                texture.LoadImage(bytes);
            }
            else
            {
                error = "Cannot resolve destination host";
            }
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public void Dispose()
        {
        }
    }
}
