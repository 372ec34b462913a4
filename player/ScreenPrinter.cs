// What the player sees, as text: the top view, the texts and buttons of what is shown, the open
// alert and snackbar, the IMGUI console, the board as a letter grid ('*' marks a stamp) and the
// answer row.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class ScreenPrinter
    {
        public static string Print()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen ==");
            NavigationManager navigation = Singleton<NavigationManager>.Instance;
            if (navigation != null && navigation.CurrentView != null)
            {
                sb.AppendLine("view: " + navigation.CurrentView.name);
            }
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    if (root.activeInHierarchy)
                    {
                        Walk(root.transform, sb, 1);
                    }
                }
            }
            foreach (string item in GUI.Drawn)
            {
                sb.AppendLine("  gui " + item);
            }
            PrintBoard(sb);
            PrintAnswers(sb);
            return sb.ToString();
        }

        private static void Walk(Transform t, StringBuilder sb, int depth)
        {
            GameObject go = t.gameObject;
            if (go.GetComponent<TileController>() != null || go.GetComponent<AnswerTileController>() != null)
            {
                return;
            }
            string indent = new string(' ', depth * 2);
            if (go.GetComponent<AlertViewNew>() != null)
            {
                sb.AppendLine(indent + "alert " + go.name.Replace("(Clone)", ""));
            }
            else if (go.GetComponent<Snackbar>() != null)
            {
                sb.AppendLine(indent + "snackbar");
            }
            else if (go.GetComponent<ViewController>() != null)
            {
                sb.AppendLine(indent + "view " + go.name);
            }
            string line = Describe(go);
            if (line != null)
            {
                sb.AppendLine(indent + line);
            }
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                {
                    Walk(child, sb, depth + 1);
                }
            }
        }

        private static string Describe(GameObject go)
        {
            string name = go.name.Replace("(Clone)", "");
            InputField field = go.GetComponent<InputField>();
            if (field != null)
            {
                return name + " \"" + field.text + "\"";
            }
            Selectable selectable = go.GetComponent<Button>() ?? (Selectable)go.GetComponent<Toggle>();
            if (selectable != null)
            {
                string state = selectable.IsInteractable() ? "[" + name + "]" : "(" + name + " locked)";
                if (selectable is Toggle toggle)
                {
                    state += toggle.isOn ? " on" : " off";
                }
                return state;
            }
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null && trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerClick))
            {
                return "[" + name + "]";
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                return name + ": " + text.text.Replace("\n", " / ");
            }
            return null;
        }

        private static void PrintBoard(StringBuilder sb)
        {
            List<TileController> tiles = Object.FindObjectsOfType<TileController>().Where(t => !t.found).ToList();
            BoardController board = Object.FindObjectOfType<BoardController>();
            if (board == null || tiles.Count == 0)
            {
                return;
            }
            Level level = (Level)SceneKit.Get(board, "m_level");
            sb.AppendLine("board:");
            for (int row = 0; row < level.Height; row++)
            {
                var line = new StringBuilder("  ");
                for (int column = 0; column < level.Width; column++)
                {
                    TileController tile = tiles.FirstOrDefault(t => t.row == row && t.column == column);
                    // A tile that carries a stamp is marked with '*'.
                    line.Append(tile == null ? "." : tile.letter + (tile.GetComponentInChildren<Stamp>() != null ? "*" : "")).Append(' ');
                }
                sb.AppendLine(line.ToString().TrimEnd());
            }
        }

        private static void PrintAnswers(StringBuilder sb)
        {
            AnswerController answers = Object.FindObjectOfType<AnswerController>();
            if (answers == null || SceneKit.Get(answers, "wordDataList") == null)
            {
                return;
            }
            bool[] completed = (bool[])SceneKit.Get(answers, "wordCompleted");
            var words = new List<string>();
            int index = 0;
            foreach (object data in (IEnumerable)SceneKit.Get(answers, "wordDataList"))
            {
                var word = new StringBuilder();
                foreach (Transform tile in (IEnumerable<Transform>)SceneKit.Get(data, "transforms"))
                {
                    CanvasGroup hint = (CanvasGroup)SceneKit.Get(tile.GetComponent<AnswerTileController>(), "m_hintTileCanvasGroup");
                    Text letter = (Text)SceneKit.Get(tile.GetComponent<AnswerTileController>(), "m_tileText");
                    word.Append(completed[index] || hint.alpha > 0f ? letter.text : "_");
                }
                words.Add(word.ToString());
                index++;
            }
            sb.AppendLine("answers: " + string.Join(" ", words));
        }
    }
}
