using System;
using System.IO;
using System.Linq;
using Fenlera;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        private class Thrower : MonoBehaviour
        {
            void Update()
            {
                // Disabling itself first means the exception is raised in one frame only.
                enabled = false;
                // The comma and line break test how the error event escapes its message.
                throw new InvalidOperationException("bad, very\nbad");
            }
        }

        [Fact]
        public void TheDebugConsoleGivesHintsSwitchesTheLocksAndSchedulesANotification()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run("wait 6", "back", "tap CONSOLE");
                int hints = UserProperties.Instance.playerProgress.hints;

                string screen = game.Run("tap +10 HINTS", "wait 1", "tap UNLOCK ALL LEVELS", "tap (30s) LOCAL NOTIFICATION", "screen");

                Assert.Equal(hints + 10, UserProperties.Instance.playerProgress.hints);
                Assert.Contains("\"Reason\":\"CONSOLE\"", game.Log);
                Assert.Contains("gui [RE-LOCK ALL LEVELS]", screen);
                Assert.Contains("gui (SHOW VIDEO AD)", screen);
                Assert.Contains("gui Pack: 0", screen);
                // The delay counts from the tap, so a little time has passed when it is read:
                // anywhere from 29 to 30 seconds.
                Assert.InRange(AndroidDevice.Notifications.Single().delayMs, 29000, 30000);
                // With all levels unlocked, level 3 of pack 3 opens its board.
                Assert.Contains("view: BoardView", game.Run("tap PlayButton", "tap PackCell 3", "tap LevelCell 3", "screen"));
                game.Run("back", "back", "back", "tap RE-LOCK ALL LEVELS");
                Assert.Equal(Syreza.EnvironmentType.Production, Syreza.Environment.Instance.Type);
                // Once re-locked, pack 3 no longer opens its level list.
                Assert.Contains("view: PackListView", game.Run("tap PlayButton", "tap PackCell 3", "screen"));
            }
        }

        [Fact]
        public void AnExceptionInAFrameIsReportedAsAnErrorEventWithoutCommasOrLineBreaks()
        {
            using (var game = new TestGame())
            {
                game.Run("wait 6");
                new GameObject("Thrower").AddComponent<Thrower>();
                game.Run("wait 1");

                string line = game.Log.Split('\n').First(l => l.Contains("events/log") && l.Contains("very"));
                // The comma became a period and the line break a space, so the message stays one
                // field of the comma-separated line.
                Assert.Contains(",5,InvalidOperationException: bad. very bad", line);
            }
        }

        [Fact]
        public void AnOldSaveIsMigratedOnceKeepingTheLargerCounters()
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            File.WriteAllText(Path.Combine(folder, "UserProperties.json"), "{\"progress\": {\"hints\": 25, \"brainSize\": 40, \"hintShareRemaining\": 2, \"progress\": [{\"language\": \"en\", \"level\": 1, \"pack\": 1}], \"usedHints\": []}, \"settings\": {\"sound\": true, \"language\": \"en\"}}");
            using (var game = new TestGame(folder))
            {
                game.Run("wait 6");
                PlayerProgress progress = UserProperties.Instance.playerProgress;
                // The old save's counters exceed a fresh player's, so both survive the migration.
                Assert.Equal(40, progress.brainSize);
                Assert.Equal(25, progress.hints);
                Assert.Equal(1, progress.GetCurrentPack());
                Assert.Contains("Player migrated to new save system.", game.Log);
            }
            // A second start must not migrate again and must keep the migrated values.
            using (var game = new TestGame(folder))
            {
                game.Run("wait 2");
                Assert.DoesNotContain("Player migrated", game.Log);
                Assert.Equal(40, UserProperties.Instance.playerProgress.brainSize);
            }
        }

        [Fact]
        public void TheMigrationTakesTheFurtherListOnEqualLengthsElseTheLongerOneAndKeepsTheFurtherPack()
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            using (var game = new TestGame(folder))
            {
                game.Run("wait 3");
                PlayerProgress progress = UserProperties.Instance.playerProgress;
                // The new save is put at pack 2, level 0, ahead of the old save's pack 1, level 2.
                progress.progress.Clear();
                progress.progress.Add(new Progress("en") { currentPack = 2, currentLevelInPack = 0 });
                UserProperties.Instance.Save();
                // Deleting the retry key lets the next start migrate again.
                PlayerPrefs.DeleteKey("MigratedOldUserPropertiesRetry");
            }
            string old = "{\"progress\": {\"progress\": [{\"language\": \"en\", \"level\": 2, \"pack\": 1}" + "%MORE%" + "], \"usedHints\": []}, \"settings\": {}}";
            File.WriteAllText(Path.Combine(folder, "UserProperties.json"), old.Replace("%MORE%", ""));
            using (var game = new TestGame(folder))
            {
                game.Run("wait 3");
                // Both lists have one entry, so the further one, pack 2, is kept.
                Assert.Equal(2, UserProperties.Instance.playerProgress.progress.Single().currentPack);
                PlayerPrefs.DeleteKey("MigratedOldUserPropertiesRetry");
            }
            // The old list now has two entries and is taken, but the current pack stays at the
            // further 2.
            File.WriteAllText(Path.Combine(folder, "UserProperties.json"), old.Replace("%MORE%", ", {\"language\": \"de\", \"level\": 0, \"pack\": 0}"));
            using (var game = new TestGame(folder))
            {
                game.Run("wait 3");
                Assert.Equal(new[] { "en", "de" }, UserProperties.Instance.playerProgress.progress.Select(p => p.language));
                Assert.Equal(2, UserProperties.Instance.playerProgress.GetCurrentPack());
            }
        }

        [Fact]
        public void TheDaysAdCountStartsOverOnANewDayAndServerProgressRollsToTheNextPack()
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            string stats = "{\"ImpressionsToday\":3,\"LastImpression\":\"" + DateTime.Now.AddDays(-1).ToString("o") + "\"}";
            File.WriteAllText(Path.Combine(folder, "playerprefs.json"), Newtonsoft.Json.JsonConvert.SerializeObject(new { adStatistics = stats }));
            using (var game = new TestGame(folder))
            {
                game.Run("wait 3");
                AdStatistics ads = UnityEngine.Object.FindObjectOfType<AdStatistics>();
                Assert.Equal(3, ads.ImpressionsToday);
                // The last impression was yesterday, so resuming starts the day's count over.
                game.Run("resume");
                Assert.Equal(0, ads.ImpressionsToday);

                // Server level 9 of pack 0 gives pack 1, level 0.
                var next = new Progress(new ServerProgressModel { Language = "en", CurrentPack = 0, CurrentLevelInPack = 9 });
                Assert.Equal(1, next.currentPack);
                Assert.Equal(0, next.currentLevelInPack);
            }
        }

        [Fact]
        public void ProgressHintsSoundAndLanguageSurviveARestart()
        {
            string folder;
            using (var game = TestGame.Quiet())
            {
                folder = game.DataFolder;
                PlayBoardTests.Open(game, 1);
                // Quitting saves, so the second game reads what this one did.
                game.Run("trace 1,1 0,0 0,1 1,0", "wait 10", "tap HintButton", "wait 1", "back", "back", "back", "tap SettingsButton", "tap SoundToggle", "quit");
            }
            using (var game = new TestGame(folder))
            {
                game.Run("wait 6");
                PlayerProgress before = UserProperties.Instance.playerProgress;
                Assert.Equal(1, before.GetCurrentLevelInPack());
                Assert.Equal(2, before.brainSize);
                Assert.Equal(9, before.hints);
                Assert.Equal("1", before.usedHints.Single().usedHints.Split(',')[0]);
                Assert.False(UserProperties.Instance.settings.IsSoundOn());
                Assert.Equal("en", Localization.Instance.language.value);
                Assert.Contains("BrainSize: 2", game.Run("wait 2", "screen"));
            }
        }
    }
}
