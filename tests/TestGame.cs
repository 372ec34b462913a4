using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Runs the game in this process the way player/ does, in a fresh data folder, and keeps what it
    /// prints (screen) and logs.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        private readonly StringWriter m_log = new StringWriter();
        private readonly StringWriter m_output = new StringWriter();
        private readonly TextWriter m_oldError;

        public string DataFolder { get; }
        public Session Session { get; }

        public TestGame(string dataFolder = null)
        {
            DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
            m_oldError = Console.Error;
            Console.SetError(m_log);
            Session = new Session(m_output);
            Session.Start();
        }

        /// <summary>
        /// A game on a device where the start-up questions were answered before: the storage
        /// permission is granted and the server's settings hold no Facebook-connect or
        /// cross-promotion popup. The tutorial still opens on the first start (`back` closes it).
        /// </summary>
        public static TestGame Quiet()
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            File.WriteAllText(Path.Combine(folder, "device_permissions"), "android.permission.WRITE_EXTERNAL_STORAGE");
            string seed = Path.Combine(AppContext.BaseDirectory, "GameServer", "Data", "server_settings.json");
            JObject settings = JObject.Parse(File.ReadAllText(seed));
            settings["properties"] = new JArray(settings["properties"].Where(p => (string)p["key"] != "FacebookConnect" && (string)p["key"] != "CrossPromoPopups"));
            File.WriteAllText(Path.Combine(folder, "server_settings.json"), settings.ToString());
            return new TestGame(folder);
        }

        public string Log { get { return m_log.ToString(); } }
        public string Output { get { return m_output.ToString(); } }

        /// <summary>Carries out typed input lines and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            int start = m_output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Session.Execute(line);
            }
            return m_output.ToString().Substring(start);
        }

        public void Dispose()
        {
            Session.Quit();
            Console.SetError(m_oldError);
        }
    }
}
