// What the player sees, as text: the loaded scenes and what they show.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class ScreenPrinter
    {
        public static string Print()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen ==");
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                sb.AppendLine("scene " + scene.name + ": " + string.Join(", ", scene.GetRootGameObjects().Where(g => g.activeInHierarchy).Select(g => g.name)));
            }
            return sb.ToString();
        }
    }
}
