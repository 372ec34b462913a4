using System.Collections.Generic;
using System.IO;
using DavinciConnector;
using Fenlera;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SignInTests
    {
        [Fact]
        public void AFreshDeviceRegistersLogsInAndAdoptsItsSettingsAndBalance()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 5");

                Assert.True(Spitfire.UserMethods.IsLoggedIn);
                // A fresh device is unknown to the server, which leads to auto-registration.
                Assert.Contains("unknown device", game.Log);
                Assert.Contains("user/auto-register", game.Log);
                Assert.NotNull(Spitfire.Persistence.Get<Settings>("client_settings", null));
                // The hint count in player progress is taken from the hint wallet's amount.
                Assert.Equal(Singleton<UserProperties>.Instance.playerProgress.hints, (int)Spitfire.Persistence.Get<CommerceWallet>("commerce_hint_wallet", null).amount);
                Assert.Contains("Davinci login successful! username = player1", game.Log);
                Assert.Contains("user/push-id", game.Log);
            }
        }

        [Fact]
        public void ASecondStartLogsInWithTheSavedUserAndAForgottenUserStartsOver()
        {
            string folder;
            long userId;
            using (var first = new TestGame())
            {
                first.Run("wait 5");
                folder = first.DataFolder;
                userId = Spitfire.UserMethods.Player.userId;
            }
            // Changing the saved server account shows that the second start reads the account from
            // the server rather than from a local copy.
            string state = Path.Combine(folder, GameServer.StateFileName);
            JObject saved = JObject.Parse(File.ReadAllText(state));
            saved["accounts"][0]["brainSize"] = 12;
            File.WriteAllText(state, saved.ToString());
            using (var second = new TestGame(folder))
            {
                Assert.Contains("BrainSize: 12\n", second.Run("wait 6", "screen"));
                Assert.Equal(userId, Spitfire.UserMethods.Player.userId);
                Assert.DoesNotContain("user/auto-register", second.Log);
            }
            // Deleting the server state leaves the saved username unknown, so the client registers
            // again.
            File.Delete(Path.Combine(folder, GameServer.StateFileName));
            using (var third = new TestGame(folder))
            {
                third.Run("wait 6");
                Assert.Contains("unknown username", third.Log);
                Assert.Contains("user/auto-register", third.Log);
                Assert.True(Spitfire.UserMethods.IsLoggedIn);
            }
        }

        [Fact]
        public void ClientPropertiesPreferThePlatformKeyParseEachTypeAndFallBack()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 5");
                var settings = new Settings();
                // "cfg@android" overrides "cfg" on this platform, so A reads 2 rather than 1.
                foreach (var pair in new[] { ("n", "5"), ("bad", "five"), ("list", "1,2,3"), ("flag", "true"), ("cfg", "{\"A\":1}"), ("cfg@android", "{\"A\":2}") })
                {
                    settings.properties.Add(new Settings.Property { key = pair.Item1, value = pair.Item2 });
                }
                Spitfire.Persistence.Put("client_settings", settings);
                CommonMethods common = Spitfire.Common;

                Assert.Equal(5, common.GetClientProperty("n", 0));
                Assert.Equal(7, common.GetClientProperty("missing", 7));
                // "five" cannot be parsed as an int and throws. Read as a string, the same key
                // returns the raw value.
                Assert.Throws<System.FormatException>(() => common.GetClientProperty("bad", 0));
                Assert.Equal(new[] { 1, 2, 3 }, common.GetClientProperty("list", new int[0]));
                Assert.True(common.GetClientProperty("flag", false));
                Assert.Equal("five", common.GetClientProperty("bad", "x"));
                Assert.Equal(2, (int)common.GetClientProperty<JObject>("cfg", null)["A"]);
            }
        }

        [Fact]
        public void ProgressOnlyMovesForwardAndUsedHintsMerge()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 5");
                var progress = new PlayerProgress();
                progress.SoftUpdateProgress(new Progress("en") { currentPack = 1, currentLevelInPack = 2 });
                // A lower pack does not replace a higher one, even with a later level number.
                progress.SoftUpdateProgress(new Progress("en") { currentPack = 0, currentLevelInPack = 5 });
                Assert.Equal(1, progress.progress[0].currentPack);
                Assert.Equal(2, progress.progress[0].currentLevelInPack);

                // Used hints merge position by position: "1,0" and "0,2,1" give "1,2,1". The count
                // is their total, 1+2+1 = 4.
                progress.SoftUpdateUsedHints(new UsedHint("en", 0, 1, "1,0"));
                progress.SoftUpdateUsedHints(new UsedHint("en", 0, 1, "0,2,1"));
                Assert.Equal("1,2,1", progress.usedHints[0].usedHints);
                Assert.Equal(4, progress.usedHints[0].count);
            }
        }
    }
}
