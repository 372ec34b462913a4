// The device: starts the game's first scene, runs the frame loop and carries out the player's
// typed commands (see README.md), writing what the player sees to the given output.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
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
            Engine.Step();
        }

        /// <summary>Carries out one input line; false for an unknown command.</summary>
        public bool Execute(string line)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0)
            {
                line = line.Substring(0, hash);
            }
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || Ended)
            {
                return true;
            }
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "screen":
                    m_output.Write(ScreenPrinter.Print());
                    return true;
                case "quit":
                    Quit();
                    return true;
                default:
                    m_output.WriteLine("unknown command: " + words[0]);
                    return false;
            }
        }

        /// <summary>Runs frames for the given game time, stopping early if the game quits.</summary>
        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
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
            if (Ended)
            {
                return;
            }
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Ended = true;
        }
    }
}
