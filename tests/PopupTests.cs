using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Fenlera;
using GameServerStandIn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PopupTests
    {
        /// <summary>
        /// A data folder whose server settings keep only the named client properties of the
        /// stand-in's settings, with the given minimum version.
        /// </summary>
        private static string Folder(string minimumVersion, params string[] keep)
        {
            // The settings go into the data folder and replace the seed's. Properties not kept are
            // dropped, so only the named popups can appear.
            string dir = Directory.CreateTempSubdirectory("game-test").FullName;
            GameServer server = GameServer.ForDataFolder(dir);
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(server.SeedFolder, GameServer.SettingsFileName)));
            settings["minimumVersion"] = minimumVersion;
            settings["properties"] = new JArray(settings["properties"].Where(p => keep.Contains((string)p["key"])));
            File.WriteAllText(Path.Combine(dir, GameServer.SettingsFileName), settings.ToString());
            return dir;
        }

        private static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        private const string Storage = "alert StoragePermissionAlert";

        [Fact]
        public void FacebookConnectLinksANewIdOrSwitchesToTheKnownAccountAndIsAskedOnce()
        {
            string first = Folder("1.0.0", "FacebookConnect");
            using (var game = new TestGame(first))
            {
                // On a fresh device the storage permission alert comes first, and the first
                // confirm grants it. Most tests here start with that tap.
                Assert.Contains("alert FacebookConnectAlert", game.Run("wait 6", "tap ConfirmButton", "screen"));
                game.Run("tap ConfirmButton", "wait 2");
                Assert.Equal(FB.TestUserId, GameServer.Current.ReadState().accounts.Single().facebookId);
            }
            using (var game = new TestGame(first))
            {
                // With storage granted and Facebook already asked, a second start shows no alert.
                Assert.DoesNotContain("alert", game.Run("wait 6", "screen"));
            }

            string second = Folder("1.0.0", "FacebookConnect");
            // The same server accounts on a new device: connecting finds the account holding the
            // Facebook id. The player switches to user 1, and the new user 2's wallets are synced
            // into it.
            File.Copy(Path.Combine(first, GameServer.StateFileName), Path.Combine(second, GameServer.StateFileName));
            using (var game = new TestGame(second))
            {
                game.Run("wait 6", "tap ConfirmButton", "tap ConfirmButton", "wait 2");
                Assert.Equal(1L, Spitfire.UserMethods.Player.userId);
                Assert.Contains("<- commerce/sync-wallets user=1 {\"SyncSourceUserId\":2", game.Log);
            }

            using (var game = new TestGame(Folder("1.0.0", "FacebookConnect")))
            {
                // Declining the connect shows a follow-up alert.
                string screen = game.Run("wait 6", "tap ConfirmButton", "tap CancelButton", "screen");
                Assert.Contains("alert FacebookDeclinedAlert", screen);
                Assert.Contains("YOU CAN CONNECT LATER", screen);
            }
        }

        [Fact]
        public void CrossPromotionWaitsAfterADismissAndRewardsTheDownloadOnce()
        {
            string dir = Folder("1.0.0", "CrossPromoPopups");
            using (var game = new TestGame(dir))
            {
                string screen = game.Run("wait 6", "tap ConfirmButton", "screen");
                Assert.Contains("alert CrossPromoAlert", screen);
                Assert.Contains("Body: GET OUR NEW WORD GAME AND 5 FREE HINTS", screen);
                game.Run("tap CancelButton");
            }
            using (var game = new TestGame(dir))
            {
                Assert.DoesNotContain("alert", game.Run("wait 6", "screen"));
            }

            // The retry time is stored under "RetryConfig_" plus the promo id. Setting it a minute
            // in the past lets the promo show again.
            PlayerPrefs.SetString("RetryConfig_CrossPromoPuzzleGame", DateTime.Now.AddMinutes(-1).ToString("o"));
            using (var game = new TestGame(dir))
            {
                string screen = game.Run("wait 6", "tap ConfirmButton", "screen");
                Assert.Contains("Message: YOU GOT 5 NEW HINTS", screen);
                Assert.Contains("OpenURL: market://details?id=com.example.puzzlegame", game.Log);
                Assert.Contains("\"Amount\":5,\"Reason\":\"cross_promo_complete\"", game.Log);
                Assert.True(PlayerPrefs.HasKey("CrossPromoPuzzleGame"));
            }

            string missing = Folder("1.0.0", "CrossPromoPopups");
            string file = Path.Combine(missing, GameServer.SettingsFileName);
            // With no ad matching the configured id, the promo still shows with its default title
            // and no exception.
            File.WriteAllText(file, File.ReadAllText(file).Replace("PuzzleGameAd", "NoSuchAd"));
            using (var game = new TestGame(missing))
            {
                string screen = game.Run("wait 6", "tap ConfirmButton", "screen");
                Assert.Contains("Title: TRY THIS GAME", screen);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }

        [Fact]
        public void ThePromoButtonOfTheTestGroupOpensTheOtherAppOrItsStorePage()
        {
            string dir = Folder("1.0.0", "WBTCrossPromo");
            using (var game = new TestGame(dir))
            {
                // The first run assigns the test group. The second reads it back from PlayerPrefs.
                Assert.Contains("[CrossPromoButton]", game.Run("wait 6", "tap ConfirmButton", "back", "wait 1", "screen"));
            }
            using (var game = new TestGame(dir))
            {
                Assert.Contains("[CrossPromoButton]", game.Run("wait 6", "screen"));
                Assert.Equal("Test", PlayerPrefs.GetString("ClientABTest_WBTCrossPromoButton_Type"));

                game.Run("tap CrossPromoButton");
                // Each tap tries to open the app first, and only the tap without it installed
                // falls back to the https page. That makes two "openApp" lines but one URL.
                Assert.Equal(1, Count(game.Log, "OpenURL: https://"));
                string app = (string)typeof(WBTCrossPromoButtonController).GetField("WB2_ANDROID_APP_ID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                AndroidDevice.InstalledApps.Add(app);
                game.Run("tap CrossPromoButton");
                Assert.Equal(1, Count(game.Log, "OpenURL: https://"));
                Assert.Equal(2, Count(game.Log, "openApp(" + app + ")"));
            }
        }

        [Fact]
        public void TheRatePromptFromThePackThreeOnGivesTenHintsAndOpensTheStore()
        {
            string dir = Folder("1.0.0");
            File.WriteAllText(Path.Combine(dir, "device_id"), "rate-device");
            // Same device id as the account, with CurrentPack 2, the third pack, so the rate
            // prompt is due at start.
            File.WriteAllText(Path.Combine(dir, GameServer.StateFileName), "{\"nextUserId\": 2, \"accounts\": [{\"userId\": 1, \"username\": \"player1\", \"password\": \"pw\", \"deviceIds\": [\"rate-device\"], \"progress\": [{\"Language\": \"en\", \"CurrentPack\": 2, \"CurrentLevelInPack\": 0}]}]}");
            using (var game = new TestGame(dir))
            {
                string screen = game.Run("wait 6", "tap ConfirmButton", "screen");
                Assert.Contains("alert RateUsAlert", screen);
                Assert.Contains("Text: LATER (2)", screen);

                screen = game.Run("tap ConfirmButton", "screen");
                Assert.Contains("Message: YOU GOT 10 NEW HINTS", screen);
                Assert.Contains("\"Amount\":10,\"Reason\":\"rate_app\"", game.Log);
                Assert.Contains("OpenURL: market://details?id=", game.Log);
                // After rating, the shown counter is set to 99.
                Assert.Equal(99, PlayerPrefs.GetInt("RatePopupShown"));
            }
        }

        [Fact]
        public void AForcedUpdateGoesBeforeTheOtherAlertsAndOpensTheStore()
        {
            // A minimum version of 9.0 forces the update alert ahead of the Facebook connect,
            // which follows once the update is confirmed.
            using (var game = new TestGame(Folder("9.0", "FacebookConnect")))
            {
                string screen = game.Run("wait 6", "tap ConfirmButton", "screen");
                Assert.Contains("alert ForceUpdateAlert", screen);

                screen = game.Run("tap ConfirmButton", "screen");
                Assert.Contains("OpenURL: market://details?id=", game.Log);
                Assert.Contains("alert FacebookConnectAlert", screen);
            }
        }

        [Fact]
        public void TheFirstShakeGivesTenHintsTheNextScoldsAndShakingStops()
        {
            using (var game = new TestGame(Folder("1.0.0")))
            {
                string first = game.Run("wait 6", "tap ConfirmButton", "shake", "screen");
                Assert.Contains("alert ShakeAlert", first);
                Assert.Contains("Body: " + Localization.Instance.GetUpperCaseString("you_seem_angry_1"), first);
                Assert.Contains("\"Amount\":10,\"Reason\":\"shake_in_anger\"", game.Log);

                // The second shake shows a different text. The third shows no alert, and only the
                // first one rewards.
                string second = game.Run("tap ConfirmButton", "wait 3", "shake", "screen");
                Assert.Contains("alert ShakeAlert", second);
                Assert.DoesNotContain(Localization.Instance.GetUpperCaseString("you_seem_angry_1"), second);

                Assert.DoesNotContain("alert", game.Run("tap ConfirmButton", "wait 3", "shake", "screen"));
                Assert.Equal(1, Count(game.Log, "shake_in_anger"));
            }
        }

        [Fact]
        public void TheStoragePermissionAlertClosesOnTheDevicesAnswerAndAsksAgainUntilGranted()
        {
            string dir = Folder("1.0.0");
            using (var game = new TestGame(dir))
            {
                // The device answer is set before start, so the alert closes on a deny as well.
                Assert.Contains(Storage, game.Run("permission deny", "wait 6", "screen"));
                Assert.DoesNotContain(Storage, game.Run("tap ConfirmButton", "screen"));
                Assert.Contains("android.permission.WRITE_EXTERNAL_STORAGE, OnPermissionDenied", game.Log);
            }
            using (var game = new TestGame(dir))
            {
                // After a deny the alert asks again on the next start. After a grant it does not.
                Assert.Contains(Storage, game.Run("wait 6", "screen"));
                Assert.DoesNotContain(Storage, game.Run("tap ConfirmButton", "screen"));
                Assert.Contains("android.permission.WRITE_EXTERNAL_STORAGE, OnPermissionGranted", game.Log);
            }
            using (var game = new TestGame(dir))
            {
                Assert.DoesNotContain(Storage, game.Run("wait 6", "screen"));
            }
        }

        [Fact]
        public void ThePushTokenIsRegisteredOnceAndAgainWhenItChanged()
        {
            string dir = Folder("1.0.0");
            using (var game = new TestGame(dir))
            {
                // The wait gives the push token time to be sent.
                game.Run("wait 8");
                Assert.Equal(1, Count(game.Log, "<- user/push-id"));
                Assert.Equal(Firebase.Messaging.FirebaseMessaging.Token, GameServer.Current.ReadState().accounts.Single().firebaseToken);
            }
            using (var game = new TestGame(dir))
            {
                game.Run("wait 8");
                Assert.Equal(0, Count(game.Log, "<- user/push-id"));
            }

            // A stored token that differs from the current one makes the next start register
            // again.
            PlayerPrefs.SetString("FirebaseToken", "an-earlier-token");
            using (var game = new TestGame(dir))
            {
                game.Run("wait 8");
                Assert.Equal(1, Count(game.Log, "<- user/push-id"));
            }
        }

        //---------------------------------------------------------------------------------------
        // Rules
        //---------------------------------------------------------------------------------------
        private static bool Enabled(string json)
        {
            return JsonConvert.DeserializeObject<EnableConfig>(json).IsEnabledAndHasMetConditions;
        }

        /// <summary>A fresh device: PlayerPrefs in a new data folder.</summary>
        private static void FreshDevice()
        {
            // A new data folder before the reset gives an empty PlayerPrefs.
            System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("game-test").FullName);
            Engine.Reset();
        }

        [Fact]
        public void EnableConfigNeedsTheSwitchAndEveryConditionMet()
        {
            Assert.True(Enabled("{ \"Enabled\": true }"));
            // Without "Enabled", the config counts as off.
            Assert.False(Enabled("{ \"Conditions\": [] }"));
            Assert.True(Enabled("{ \"Enabled\": true, \"Conditions\": [ { \"Id\": \"PlatformIs\", \"Value\": \"android\" } ] }"));
            Assert.False(Enabled("{ \"Enabled\": true, \"Conditions\": [ { \"Id\": \"PlatformIs\", \"Value\": \"android\" }, { \"Id\": \"PlatformIs\", \"Value\": \"ios\" } ] }"));
            // An unknown condition id counts as not met.
            Assert.False(Enabled("{ \"Enabled\": true, \"Conditions\": [ { \"Id\": \"NoSuchCondition\", \"Value\": 1 } ] }"));
        }

        [Fact]
        public void ComparisonConditionsKnowTheirOperators()
        {
            using (var game = new TestGame(Folder("1.0.0")))
            {
                game.Run("wait 6");
                UserProperties.Instance.playerProgress.hints = 5;
                UserProperties.Instance.playerProgress.SetCurrentPack(2);
                UserProperties.Instance.GrossSpendUsd = 3.5f;

                var hints = new HintBalanceCondition();
                Assert.True(hints.Evaluate("==", 5.0) && hints.Evaluate(">=", 5.0) && hints.Evaluate("<", 6.0) && hints.Evaluate(">", 4.0) && hints.Evaluate("<=", 5.0));
                // "!=" yields false here even though 5 differs from 1.
                Assert.False(hints.Evaluate(">", 5.0) || hints.Evaluate("<=", 4.0) || hints.Evaluate("!=", 1.0));
                var pack = new CurrentPackCondition();
                Assert.True(pack.Evaluate("=", 2.0) && pack.Evaluate(">=", 2.0) && pack.Evaluate(">", 1.0));
                // "=" works like "==", and a null operator yields false.
                Assert.False(pack.Evaluate("<", 2.0) || pack.Evaluate(null, 2.0));
                var spend = new GrossSpendUsdCondition();
                Assert.True(spend.Evaluate(">=", 3.5) && spend.Evaluate("<", 4.0));
                Assert.False(spend.Evaluate("==", 0.0) || spend.Evaluate("~", 3.5));
                var days = new DaysSinceFirstLaunchCondition();
                Assert.True(days.Evaluate("==", 0.0) && days.Evaluate("<=", 1.0));
                Assert.False(days.Evaluate(">", 0.0) || days.Evaluate("<>", 0.0));
            }
        }

        [Fact]
        public void FlagConditionsCompareWithTheValueAndIgnoreTheOperator()
        {
            using (var game = new TestGame(Folder("1.0.0")))
            {
                game.Run("wait 6");
                bool organic = UserProperties.Instance.IsOrganicInstall;
                // Flag conditions compare the flag with the value whatever the operator, null
                // included.
                Assert.True(new IsPayerCondition().Evaluate(null, false));
                Assert.False(new IsPayerCondition().Evaluate("==", true));
                Assert.True(new IsOrganicCondition().Evaluate(">", organic));
                Assert.False(new IsOrganicCondition().Evaluate(null, !organic));
                Assert.True(new IsNotificationsEnabledCondition().Evaluate(null, true));

                DavinciConnector.SessionUser player = Spitfire.UserMethods.Player;
                player.applications = new List<int> { 42 };
                Spitfire.Persistence.Put("player", player);
                // The game counts as played once its id is in the player's applications.
                Assert.False(new GameNotPlayedCondition().Evaluate(null, 42.0));
                Assert.True(new GameNotPlayedCondition().Evaluate(null, 7.0));
            }
        }

        [Fact]
        public void PlatformConditionsMatchTheDeviceAndPassUnknownNames()
        {
            // Names match the device without regard to case, and unknown names pass both
            // conditions.
            Assert.True(new PlatformIsCondition().Evaluate(null, "Android"));
            Assert.False(new PlatformIsCondition().Evaluate(null, "ios"));
            Assert.True(new PlatformIsCondition().Evaluate(null, "toaster"));
            Assert.False(new PlatformIsNotCondition().Evaluate(null, "android"));
            Assert.True(new PlatformIsNotCondition().Evaluate(null, "webgl"));
            Assert.True(new PlatformIsNotCondition().Evaluate(null, "toaster"));
        }

        [Fact]
        public void ARetryWaitsItsMinutesAndSharesItsId()
        {
            FreshDevice();
            RetryConfig hour = JsonConvert.DeserializeObject<RetryConfig>("{ \"Id\": \"Promo\", \"Minutes\": 60 }");
            RetryConfig now = JsonConvert.DeserializeObject<RetryConfig>("{ \"Id\": \"Promo\", \"Minutes\": 0 }");
            // A retry with nothing scheduled is due.
            Assert.True(hour.IsTimeToRetry());
            hour.ScheduleNextRetryTime();
            Assert.False(hour.IsTimeToRetry());
            // Both configs share the id, so the hour scheduled by one holds back the other.
            Assert.False(now.IsTimeToRetry());
            now.ScheduleNextRetryTime();
            // Scheduling zero minutes under the shared id makes the hour config due again.
            Assert.True(hour.IsTimeToRetry());
        }

        [Fact]
        public void TheNotificationOptInWithNoRetrySectionSchedulesNoRetry()
        {
            AskToEnableNotificationsConfig config = JsonConvert.DeserializeObject<AskToEnableNotificationsConfig>("{ \"Popup\": { \"Enabled\": true } }");
            Assert.True(config.ShouldShowPopup());
            // With no retry section, scheduling changes nothing and the popup stays due.
            config.ScheduleNextTimeToRetry();
            Assert.True(config.ShouldShowPopup());
        }

        [Fact]
        public void AnABTestKeepsItsAssignment()
        {
            FreshDevice();
            const string json = "{ \"Id\": \"Button\", \"Groups\": [ { \"Id\": \"A\", \"Type\": \"Control\", \"Percent\": {0} }, { \"Id\": \"B\", \"Type\": \"Test\" } ] }";
            ClientABTestConfig test = JsonConvert.DeserializeObject<ClientABTestConfig>(json.Replace("{0}", "0"));
            Assert.False(test.IsAssigned);
            // A group with Percent 0 is never met on its own.
            Assert.False(test.ABTestGroups[0].HasMetConditions());
            Assert.Equal(ClientABTestConfig.GroupType.Test, test.Assign(test.ABTestGroups[1]));

            // The assignment is kept in PlayerPrefs. It survives the reset in the same folder and
            // wins over A's 100 percent.
            Engine.Reset();
            ClientABTestConfig later = JsonConvert.DeserializeObject<ClientABTestConfig>(json.Replace("{0}", "100"));
            Assert.True(later.IsAssigned);
            Assert.True(later.IsAssignedToGroup(ClientABTestConfig.GroupType.Test));
            Assert.False(later.IsAssignedToGroup(ClientABTestConfig.GroupType.Control));
        }

        private enum Light { Red, Green }

        /// <summary>
        /// Handlers are found by the name pattern State_Enter and State_Exit, and may be private. A
        /// state with no handler, like Green_Exit, is skipped.
        /// </summary>
        private class Crossing
        {
            public readonly List<string> Calls = new List<string>();
            private void Red_Enter() { Calls.Add("Red_Enter"); }
            private void Red_Exit() { Calls.Add("Red_Exit"); }
            private void Green_Enter() { Calls.Add("Green_Enter"); }
        }

        [Fact]
        public void AStateMachineExitsTheOldStateBeforeEnteringTheNew()
        {
            var crossing = new Crossing();
            StateMachine<Light> machine = StateMachine<Light>.Initialize(crossing, Light.Red);
            machine.ChangeState(Light.Green);
            // Changing to the current state calls no handler.
            machine.ChangeState(Light.Green);
            Assert.Equal(new[] { "Red_Enter", "Red_Exit", "Green_Enter" }, crossing.Calls);
        }
    }
}
