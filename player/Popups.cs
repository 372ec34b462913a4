// MainScene's controllers that show server-driven alerts, and their alert prefabs: Facebook
// connect, cross promotion (alert, ad prefab, main view button), rate prompt, forced update, shake,
// storage permission, notification opt-in; and the header's rewarded-video button.
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Popups
    {
        public const string CrossPromoAdName = "PuzzleGameAd";

        public static void Build(MainUi ui)
        {
            Transform root = SceneKit.Make("Popups").transform;

            AndroidPermissions permissions = SceneKit.Make<AndroidPermissions>("Permissions", root);
            SceneKit.Make<AskForExternalStoragePermission>("StoragePermission", root)
                .Set("askForExternalStoragePermissionAlertPrefab", Alert("StoragePermissionAlert", ""))
                .Set("androidPermissions", permissions);
            SceneKit.Make<ForceUpdateController>("ForceUpdate", root)
                .Set("forceUpdateAlertPrefab", Alert("ForceUpdateAlert", ""));
            SceneKit.Make<FacebookConnectAlertController>("FacebookConnect", root)
                .Set("m_ConnectToFacebookAlertPrefab", Alert("FacebookConnectAlert", "no_thanks"))
                .Set("m_DeclinedFacebookConnectAlertPrefab", Alert("FacebookDeclinedAlert", ""));
            SceneKit.Make<CrossPromoController>("CrossPromo", root).Set("m_crossPromoAlertPrefab", CrossPromoAlert());
            SceneKit.Make<RateUsController>("RateUs", root).Set("rateUsAlertPrefab", Alert("RateUsAlert", null));
            SceneKit.Make<AskForNotificationController>("AskForNotification", root)
                .Set("m_askForNotificationAlertPrefab", Alert("AskForNotificationAlert", null));
            SceneKit.Make<ShakeDetector>("ShakeDetector", root);
            SceneKit.Make<ShakeManager>("Shake", root).Set("shakeAlertViewPrefab", Alert("ShakeAlert", ""));

            Button promo = SceneKit.Localized(SceneKit.Button("CrossPromoButton", ui.MainView.transform, null, null, "NEW GAME"), "new_game");
            promo.gameObject.AddComponent<WBTCrossPromoButtonActivator>();
            promo.gameObject.SetActive(false);
            ui.MainView.gameObject.AddComponent<WBTCrossPromoButtonController>().Set("m_crossPromoButton", promo);

            RewardedVideoButton(ui.Header.Find("RightButton"));
        }

        /// <summary>A choice alert; cancel: null takes the cancel label from the data, "" has no cancel button, else the key of its fixed label.</summary>
        private static MessageChoiceAlertView Alert(string name, string cancel)
        {
            MessageChoiceAlertView alert = MainScene.ChoiceAlert<MessageChoiceAlertView>(name);
            if (cancel != null)
            {
                Transform button = alert.transform.Find("CancelButton");
                button.gameObject.SetActive(cancel.Length > 0);
                SceneKit.Localized(button.Find("Text").GetComponent<Text>(), cancel);
                alert.Set("cancelButtonText", null);
            }
            return alert;
        }

        /// <summary>The cross-promotion alert, and the ad prefab it loads by path with its body text.</summary>
        private static CrossPromoAlertView CrossPromoAlert()
        {
            CrossPromoAlertView alert = SceneKit.Prefab<CrossPromoAlertView>("CrossPromoAlert");
            Transform t = alert.transform;
            alert.Set("titleText", SceneKit.Label("Title", t)).Set("adParentTransform", SceneKit.Make("Ad", t).transform);
            Button confirm = SceneKit.Button("ConfirmButton", t, alert, "Confirm");
            alert.Set("confirmButtonText", SceneKit.Label("Text", confirm.transform));
            SceneKit.Localized(SceneKit.Button("CancelButton", t, alert, "Cancel", "MAYBE LATER"), "maybe_later");

            AdTextController ad = SceneKit.Prefab<AdTextController>(CrossPromoAdName);
            ad.Set("m_text", SceneKit.Label("Body", ad.transform));
            Resources.Register("Prefabs/CrossPromo/" + CrossPromoAdName, () => ad.gameObject);
            return alert;
        }

        /// <summary>The header's right button: the rewarded-video button with its countdown, pulse and tooltip.</summary>
        private static void RewardedVideoButton(Transform right)
        {
            Button button = SceneKit.Localized(SceneKit.Button("WatchVideoButton", right, null, null, "FREE HINT"), "free_hint");
            RewardedVideoTooltip tooltip = SceneKit.Make<RewardedVideoTooltip>("Tooltip", right);
            tooltip.Set("m_text", SceneKit.Label("TooltipText", tooltip.transform));
            right.gameObject.AddComponent<RewardedVideoButton>()
                .Set("m_button", button)
                .Set("m_countdownText", SceneKit.Label("Countdown", button.transform))
                .Set("m_strokePulse", SceneKit.Make<PulseAnimation>("Stroke", button.transform))
                .Set("m_tooltip", tooltip);
        }
    }
}
