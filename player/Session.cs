// The device: starts the game's first scene, runs the frame loop and carries out the player's
// typed commands (see README.md), writing what the player sees to the given output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Drives the game from typed command lines and writes what the player sees to the output. Once
    /// Ended is set, every later line is accepted and does nothing.
    /// </summary>
    public class Session
    {
        private readonly TextWriter m_output;

        public bool Ended { get; private set; }

        public Session(TextWriter output)
        {
            m_output = output;
        }

        /// <summary>Starts the game fresh: the start scene is loaded and its first frame runs.</summary>
        public void Start()
        {
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.StartScene);
            // One frame runs here, so the start scene's first frame has already run when Start
            // returns.
            Engine.Step();
        }

        /// <summary>Carries out one input line; false for an unknown or impossible command.</summary>
        public bool Execute(string line)
        {
            // Everything from '#' on is a comment. A blank or comment-only line counts as success
            // and runs no frame.
            int hash = line.IndexOf('#');
            if (hash >= 0)
            {
                line = line.Substring(0, hash);
            }
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // After a quit, lines are still accepted without effect, so a script can go on past
            // the quit.
            if (words.Length == 0 || Ended)
            {
                return true;
            }
            bool done;
            switch (words[0])
            {
                case "wait":
                    // Parsed with the invariant culture, so "0.5" reads the same in every locale.
                    // Wait, screen and quit return early and run no extra frame.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "screen":
                    m_output.Write(ScreenPrinter.Print());
                    return true;
                case "quit":
                    Quit();
                    return true;
                case "tap":
                    // The name may have spaces (an IMGUI label); a last word that is a number is N.
                    int n;
                    // At least three words are needed to count, so "tap 2" taps an object named
                    // "2". For example, "tap Play Game 2" gives the name "Play Game" and N 2.
                    bool counted = words.Length > 2 && int.TryParse(words[words.Length - 1], out n);
                    done = Tap(string.Join(" ", words.Skip(1).Take(words.Length - (counted ? 2 : 1))), counted ? int.Parse(words[words.Length - 1]) : 1);
                    break;
                case "trace":
                    done = Trace(words.Skip(1).ToArray());
                    break;
                case "type":
                    done = Type(words[1], string.Join(" ", words.Skip(2)));
                    break;
                case "back":
                    Input.Press(KeyCode.Escape);
                    done = true;
                    break;
                case "pause":
                case "resume":
                    bool paused = words[0] == "pause";
                    // Pause sends OnApplicationPause(true) and then OnApplicationFocus(false).
                    // Resume sends the same two messages in the same order with the values
                    // flipped.
                    Engine.Broadcast("OnApplicationPause", paused);
                    Engine.Broadcast("OnApplicationFocus", !paused);
                    done = true;
                    break;
                case "offline":
                case "online":
                    // Online is reported as a local area network connection.
                    Application.internetReachability = words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                    done = true;
                    break;
                case "swipe":
                    done = Swipe(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "permission":
                    done = words.Length > 1 && (words[1] == "grant" || words[1] == "deny");
                    if (done)
                    {
                        AndroidDevice.GrantsPermissions = words[1] == "grant";
                    }
                    break;
                case "shake":
                    // A strong acceleration held for half a second of frames, then the resting
                    // value (0, 0, -1).
                    Input.acceleration = new Vector3(4f, 4f, 4f);
                    Wait(0.5f);
                    Input.acceleration = new Vector3(0f, 0f, -1f);
                    done = true;
                    break;
                default:
                    m_output.WriteLine("unknown command: " + words[0]);
                    return false;
            }
            // A command that could not be carried out is reported but still runs its one frame.
            if (!done)
            {
                m_output.WriteLine("cannot: " + line.Trim());
            }
            // Every command that reaches here is followed by one frame, so its effect is visible
            // to the next screen command.
            Wait(Engine.FrameTime);
            return done;
        }

        /// <summary>Runs frames for the given game time, stopping early if the game quits.</summary>
        public void Wait(float seconds)
        {
            // The seconds are rounded to whole frames, with at least one frame. If FrameTime were
            // 0.02, 0.5 s would give 25 frames and 0.001 s would give 1.
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
            // The quit check runs before each frame, so no frame runs once the game has asked to
            // quit.
            for (int i = 0; i < frames && !CheckQuit(); i++)
            {
                Engine.Step();
            }
        }

        private bool CheckQuit()
        {
            if (Application.QuitRequested && !Ended)
            {
                Quit();
            }
            return Ended;
        }

        /// <summary>The app closes: every behaviour hears OnApplicationQuit.</summary>
        public void Quit()
        {
            // Only the first call broadcasts, saves and prints "quit".
            if (Ended)
            {
                return;
            }
            Engine.Broadcast("OnApplicationQuit");
            // Prefs are saved after every behaviour has handled OnApplicationQuit, so values they
            // set there are stored.
            PlayerPrefs.Save();
            Ended = true;
            m_output.WriteLine("quit");
        }

        private static List<GameObject> Named(string name)
        {
            // "(Clone)" is stripped so instantiated copies match the prefab's name. Only active
            // objects count. The sort keeps "tap X N" pointing at the same object from run to run.
            return Engine.AllObjects()
                .Where(g => g.activeInHierarchy && g.name.Replace("(Clone)", "") == name)
                .OrderBy(Order)
                .ToList();
        }

        /// <summary>Hierarchy order: the path of sibling indexes from the root.</summary>
        private static string Order(GameObject go)
        {
            var path = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // Zero-padding makes string order match numeric order. For example, "01/0000/0003"
                // sorts before "01/0000/0010". This holds only up to 9999 siblings and scene index
                // 99.
                path.Insert(0, t.GetSiblingIndex().ToString("D4"));
            }
            return go.scene.buildIndex.ToString("D2") + "/" + string.Join("/", path);
        }

        private bool Tap(string name, int n)
        {
            var targets = new List<Action>();
            foreach (GameObject go in Named(name))
            {
                Button button = go.GetComponent<Button>();
                Toggle toggle = go.GetComponent<Toggle>();
                EventTrigger trigger = go.GetComponent<EventTrigger>();
                // Per object, Button wins over Toggle, and Toggle wins over EventTrigger. Objects
                // that cannot be tapped are not counted toward N.
                if (button != null && button.IsInteractable())
                {
                    targets.Add(button.onClick.Invoke);
                }
                else if (toggle != null && toggle.IsInteractable())
                {
                    targets.Add(() => toggle.isOn = !toggle.isOn);
                }
                else if (trigger != null && trigger.isActiveAndEnabled && trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerClick))
                {
                    targets.Add(() => trigger.Fire(EventTriggerType.PointerClick, new PointerEventData()));
                }
            }
            // N counts only tappable matches. With fewer than N, the IMGUI button of that name is
            // tried instead, and N is ignored there.
            if (targets.Count >= n)
            {
                targets[n - 1]();
                return true;
            }
            if (GUI.HasButton(name))
            {
                GUI.Tap(name);
                return true;
            }
            return false;
        }

        private bool Trace(string[] cells)
        {
            var tiles = new List<TileController>();
            foreach (string cell in cells)
            {
                string[] rc = cell.Split(',');
                int row = int.Parse(rc[0]);
                int column = int.Parse(rc[1]);
                // Only tiles that are not yet found match, so "row,column" refers to where a tile
                // is now.
                TileController tile = UnityEngine.Object.FindObjectsOfType<TileController>().FirstOrDefault(t => !t.found && t.row == row && t.column == column);
                if (tile == null)
                {
                    m_output.WriteLine("no tile at " + cell);
                    continue;
                }
                tiles.Add(tile);
            }
            // Cells with no tile are reported and skipped. The trace fails only when none of its
            // cells matched.
            if (tiles.Count == 0)
            {
                return false;
            }
            // One event object serves the whole gesture. The first tile gets PointerDown, the rest
            // get PointerEnter, and the last also gets PointerUp.
            var data = new PointerEventData();
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].GetComponent<EventTrigger>().Fire(i == 0 ? EventTriggerType.PointerDown : EventTriggerType.PointerEnter, data);
            }
            tiles[tiles.Count - 1].GetComponent<EventTrigger>().Fire(EventTriggerType.PointerUp, data);
            return true;
        }

        /// <summary>Presses on the object, moves the pointer dx pixels across and releases.</summary>
        private bool Swipe(string name, float dx)
        {
            EventTrigger trigger = Named(name).Select(g => g.GetComponent<EventTrigger>()).FirstOrDefault(t => t != null && t.isActiveAndEnabled);
            if (trigger == null)
            {
                return false;
            }
            var data = new PointerEventData();
            trigger.Fire(EventTriggerType.PointerDown, data);
            // Only the input's pointer position moves between press and release. The event data is
            // left as created.
            Input.mousePosition += new Vector3(dx, 0f, 0f);
            trigger.Fire(EventTriggerType.PointerUp, data);
            return true;
        }

        private bool Type(string name, string text)
        {
            InputField field = Named(name).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
            if (field == null)
            {
                return false;
            }
            // A field that handles pointer down itself opens the device keyboard, and the result
            // is whatever the device typing returns. Other fields get their text set directly,
            // followed by onEndEdit.
            if (field is IPointerDownHandler native)
            {
                native.OnPointerDown(new PointerEventData());
                return AndroidDevice.Type(text);
            }
            field.text = text;
            field.onEndEdit.Invoke(text);
            return true;
        }
    }
}
