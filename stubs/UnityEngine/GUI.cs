// Stand-in for the engine's immediate-mode GUI: OnGUI runs once a frame; a button answers true in
// the frame the player's `tap` names its label, and labels are kept for the player's `screen`.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class GUI
    {
        private static readonly List<string> s_pendingTaps = new List<string>();
        private static string s_tapThisFrame;

        /// <summary>The labels and buttons drawn in the last frame, in drawing order.</summary>
        public static List<string> Drawn { get; private set; } = new List<string>();
        private static List<string> s_drawing = new List<string>();

        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;

        /// <summary>Queues a press of the IMGUI button with this label for the next frame.</summary>
        public static void Tap(string label) { s_pendingTaps.Add(label); }

        /// <summary>Whether a button with this label was drawn, enabled, in the last frame.</summary>
        public static bool HasButton(string label) { return Drawn.Contains("[" + label + "]"); }

        internal static void RunFrame(IEnumerable<MonoBehaviour> behaviours)
        {
            s_tapThisFrame = s_pendingTaps.FirstOrDefault();
            if (s_tapThisFrame != null) { s_pendingTaps.RemoveAt(0); }
            s_drawing = new List<string>();
            foreach (MonoBehaviour mb in behaviours)
            {
                enabled = true;
                if (mb.isActiveAndEnabled) { Lifecycle.Call(mb, "OnGUI", null); }
            }
            enabled = true;
            Drawn = s_drawing;
            s_tapThisFrame = null;
        }

        public static bool Button(Rect position, string text)
        {
            s_drawing.Add(enabled ? "[" + text + "]" : "(" + text + ")");
            if (enabled && s_tapThisFrame == text)
            {
                s_tapThisFrame = null;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text) { s_drawing.Add(text); }
    }

    public partial class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    /// <summary>A plain measure: each character is 0.55 of the font size wide, each line 1.2 high.</summary>
    public partial class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines) { longest = Math.Max(longest, line.Length); }
            return new Vector2(longest * fontSize * 0.55f, lines.Length * fontSize * 1.2f);
        }
    }
}
