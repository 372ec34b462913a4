// The engine's part of the game's scenes: each builder makes the objects, components and
// serialized references that the game's scene file holds.
using Fenlera;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Scenes
    {
        public const string StartScene = "Start";

        public static void Register()
        {
            SceneManager.RegisterBuilder(StartScene, BuildStart);
            SceneManager.RegisterBuilder("MainScene", BuildMain);
        }

        private static void BuildStart()
        {
            SceneKit.Make<SystemLoader>("SystemLoader");

            GameObject splashCanvas = SceneKit.Make("SplashCanvas");
            GameObject splashView = SceneKit.Make("SplashView", splashCanvas.transform, false);
            GameObject splashCamera = SceneKit.Make("SplashCamera");

            SceneKit.Make<InitialLoader>("InitialLoader")
                .Set("m_splashView", splashView)
                .Set("m_objectsToDestroy", new[] { splashCanvas, splashCamera })
                .Set("m_shouldArtificallyDelay", true)
                .Set("m_artificalDelayDuration", 1f);
        }

        private static void BuildMain()
        {
            SceneKit.Make("MainCanvas");
        }
    }
}
