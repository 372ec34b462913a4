// The level scenes: one a language, named by its code, holding Levels_<code> with the language's
// level set, built from Resources/levels/<code>.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class LevelScenes
    {
        public static void Register()
        {
            string folder = Path.Combine(Resources.Folder, "levels");
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                string code = Path.GetFileNameWithoutExtension(file);
                // Each builder captures its own code and file. The JSON is read only when that
                // scene is built, not at registration.
                SceneManager.RegisterBuilder(code, () => Build(code, JObject.Parse(File.ReadAllText(file))));
            }
        }

        private static void Build(string code, JObject data)
        {
            var packs = new List<Pack>();
            foreach (JObject packData in (JArray)data["packs"])
            {
                Pack pack = ScriptableObject.CreateInstance<Pack>();
                pack.Name = (string)packData["name"];
                // Ids follow file order starting at 0, so the first pack gets Id 0.
                pack.Id = packs.Count;
                pack.Levels = new List<Level>();
                foreach (JObject levelData in (JArray)packData["levels"])
                {
                    Level level = ScriptableObject.CreateInstance<Level>();
                    level.Width = (int)levelData["width"];
                    level.Height = (int)levelData["height"];
                    level.BoardString = (string)levelData["board"];
                    level.SetWords(levelData["words"].ToObject<List<string>>());
                    pack.Levels.Add(level);
                }
                packs.Add(pack);
            }
            LevelSet levelSet = ScriptableObject.CreateInstance<LevelSet>();
            levelSet.Language = code;
            levelSet.Packs = packs.ToArray();
            // The holder's name Levels_<code> ties the level set to its language scene.
            SceneKit.Make<LevelSetHolder>("Levels_" + code).Set("m_levelSet", levelSet);
        }
    }
}
