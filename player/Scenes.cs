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
            SceneManager.RegisterBuilder("MainScene", MainScene.Build);
            LevelScenes.Register();
        }

        private static void BuildStart()
        {
            SceneKit.Make<SystemLoader>("SystemLoader");
            SceneKit.Make<UserProperties>("UserProperties");
            SceneKit.Make<Localization>("Localization");
            Spitfire spitfire = SceneKit.Make<Spitfire>("Spitfire");
            SpitfireMobile mobile = spitfire.gameObject.AddComponent<SpitfireMobile>();
            spitfire.Set("m_providers", new SpitfireProvider[] { mobile }).Set("m_useProduction", true);
            SceneKit.Make<LevelManager>("LevelManager");
            SceneKit.Make<ChallengeManager>("ChallengeManager");
            SceneKit.Make<AdManager>("AdManager").gameObject.AddComponent<AdStatistics>();
            SceneKit.Make<FacebookManager>("FacebookManager");
            GameObject firebase = SceneKit.Make("Firebase");
            firebase.AddComponent<FirebaseMessaging>();
            firebase.AddComponent<FirebaseMessagingInitializer>();
            firebase.AddComponent<FirebaseMessagingTokenUpdater>();

            GameObject splashCanvas = SceneKit.Make("SplashCanvas");
            GameObject splashView = SceneKit.Make("SplashView", splashCanvas.transform, false);
            SceneKit.Label("SplashTitle", splashView.transform, "WORD GAME");
            GameObject splashCamera = SceneKit.Make("SplashCamera");

            SceneKit.Make<InitialLoader>("InitialLoader")
                .Set("m_splashView", splashView)
                .Set("m_objectsToDestroy", new[] { splashCanvas, splashCamera })
                .Set("m_shouldArtificallyDelay", true)
                .Set("m_artificalDelayDuration", 1f);
        }
    }
}
