// Stand-in for the engine's input: the start program presses keys (the device back button is the
// Escape key), moves the pointer and shakes the device; a key press lasts one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13, Menu = 319 }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_thisFrame = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
        public static int touchCount { get { return 0; } }

        /// <summary>Presses a key for the next frame.</summary>
        public static void Press(KeyCode key) { s_pressed.Add(key); }

        internal static void BeginFrame()
        {
            s_thisFrame.Clear();
            s_thisFrame.UnionWith(s_pressed);
            s_pressed.Clear();
        }

        internal static void Reset()
        {
            s_pressed.Clear();
            s_thisFrame.Clear();
            mousePosition = Vector3.zero;
            acceleration = new Vector3(0f, 0f, -1f);
        }

        public static bool GetKeyDown(KeyCode key) { return s_thisFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return s_thisFrame.Contains(key); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }
}
