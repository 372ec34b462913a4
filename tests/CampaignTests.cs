using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DavinciConnector;
using Fenlera;
using GameServerStandIn;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CampaignTests
    {
        /// <summary>A data folder whose server settings keep only the challenge's properties, with the given collection date.</summary>
        private static string Folder(string collectionDate = null)
        {
            string dir = Directory.CreateTempSubdirectory("game-test").FullName;
            GameServer server = GameServer.ForDataFolder(dir);
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(server.SeedFolder, GameServer.SettingsFileName)));
            // Every other property is dropped, so only the challenge and do-not-disturb settings
            // reach the game.
            settings["properties"] = new JArray(settings["properties"].Where(p => (string)p["key"] == "Challenge" || ((string)p["key"]).StartsWith("doNotDisturb")));
            if (collectionDate != null)
            {
                settings["properties"].First(p => (string)p["key"] == "Challenge")["value"]["CollectionDate"] = collectionDate;
            }
            File.WriteAllText(Path.Combine(dir, GameServer.SettingsFileName), settings.ToString());
            return dir;
        }

        /// <summary>Starts a fresh game: closes the tutorial and whatever start-up alerts show.</summary>
        private static TestGame Begin(string collectionDate = null)
        {
            return Settle(new TestGame(Folder(collectionDate)));
        }

        private static TestGame Settle(TestGame game)
        {
            foreach (string close in new[] { "wait 3", "back", "wait 3" })
            {
                // At most three alerts are confirmed per step, so an alert that keeps coming back
                // cannot loop the test forever.
                for (int i = 0; i < 3 && game.Run("screen").Contains("  alert "); i++)
                {
                    game.Run("tap ConfirmButton", "wait 1");
                }
                game.Run(close);
            }
            return game;
        }

        private static ChallengeManager Challenge { get { return Singleton<ChallengeManager>.Instance; } }

        private static CampaignMainButton.State ButtonState()
        {
            // UpdateButtonState is private; calling it directly makes the state follow changes
            // made in the test without waiting a frame.
            typeof(CampaignManager).GetMethod("UpdateButtonState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(CampaignManager.Instance, null);
            return (CampaignMainButton.State)SceneKit.Get(SceneKit.Get(CampaignManager.Instance, "m_campaignMainButton"), "m_state");
        }

        private static void CompleteAllLevels()
        {
            for (int i = 0; i < 3; i++)
            {
                Challenge.SetLevelAsComplete(i);
            }
            // Refreshes the button after the levels change.
            ButtonState();
        }

        [Fact]
        public void TodaysChallengeLoadsShowsTheHoursLeftAndOpensItsLockedLevelsInTheCampaignTheme()
        {
            using var game = new TestGame(Folder());
            // Eight frames of about 1/30 s each catch the loading text before the countdown
            // replaces it.
            string frames = string.Concat(Enumerable.Range(0, 8).Select(i => game.Run("wait 0.0333", "screen")));
            int loading = frames.IndexOf("EventDescription: LOADING PUZZLES");
            Assert.True(loading >= 0 && loading < frames.IndexOf("EventDescription: NEW PUZZLES IN"));
            Assert.Matches(@"EventDescription: NEW PUZZLES IN \d+ HOURS", Settle(game).Run("screen"));

            Assert.Contains("alert CampaignAlert\n        Title: DAILY CHALLENGE", game.Run("tap EventButton", "screen"));
            string list = game.Run("tap ConfirmButton", "wait 1", "screen");
            // The first piece is the text before the first cell, so it is skipped.
            string[] cells = list.Split("[LevelCell]").Skip(1).ToArray();
            Assert.Equal(3, cells.Length);
            Assert.DoesNotContain("LOCKED", cells[0]);
            Assert.All(cells.Skip(1), cell => Assert.Contains("LOCKED", cell));
            Assert.Equal(new Color32(60, 20, 70, 255), (Color32)GameObject.Find("HeaderBackground").GetComponent<Image>().color);
        }

        [Fact]
        public void StampsOnTheBoardAreCountedAtOnceAddedOnSolvingAndAllLevelsDoneAsksToComeBack()
        {
            using TestGame game = Begin();
            game.Run("tap EventButton", "tap ConfirmButton", "wait 1", "tap LevelCell", "wait 2");
            Collectable stamp = ((Level)SceneKit.Get(UnityEngine.Object.FindObjectOfType<BoardController>(), "m_level")).GetCollectables().Single();
            // Tile names give the row first: "Tile y,x".
            Assert.NotNull(GameObject.Find("Tile " + stamp.m_yPos + "," + stamp.m_xPos).transform.Find("Stamp"));
            // The stamp shows on the board as soon as the word is traced, but reaches the
            // challenge only once the level is solved.
            Assert.Contains("Stamps: 1", game.Run("trace 1,0 0,1 0,0 1,1", "screen"));
            game.Run("wait 5");
            Assert.Equal(1, Challenge.CurrentStamps());
            Assert.Equal(1, Challenge.GetCurrentLevel());

            string progress = game.Run("tap CollectableButton", "screen");
            Assert.Contains("alert CampaignProgressAlert", progress);
            Assert.Contains("Body: YOU HAVE 1 STAMP.", progress);
            // One stamp is rank 0.
            Assert.Equal("Rank0", GameObject.Find("Rank").GetComponent<Image>().sprite.name);
            game.Run("tap ConfirmButton", "wait 1", "trace 0,0 0,1 0,2", "trace 1,0 1,1 1,2 2,2 2,1 2,0", "wait 5");
            Assert.Contains("Stamps: 5", game.Run("trace 0,0 0,1 0,2 1,2", "trace 2,0 1,0 1,1 2,1 2,2", "screen"));
            Assert.Contains("alert CampaignComeBackAlert", game.Run("wait 5", "screen"));
            string main = game.Run("tap ConfirmButton", "wait 2", "screen");
            Assert.Contains("view: MainView", main);
            Assert.Contains("EventDescription: COME BACK TOMORROW", main);
            Assert.Contains("EventStamps: 5", main);
            Assert.True(Challenge.HasCompletedCurrentChallenge());
        }

        [Fact]
        public void TheComeBackAlertChecksTheNewsletterEmailOpensTheSocialPagesAndRewardsOneShareADay()
        {
            using TestGame game = Begin();
            CompleteAllLevels();
            game.Run("tap EventButton", "wait 0.5", "tap NewsletterButton");
            string invalid = game.Run("type EmailInput me@", "tap SendEmailButton", "screen");
            Assert.Contains("EmailInput \"me@\"", invalid);
            Assert.Contains("Message: PLEASE ENTER A VALID EMAIL ADDRESS.", invalid);
            string valid = game.Run("wait 4", "type EmailInput me@example.com", "tap SendEmailButton", "wait 1", "screen");
            Assert.DoesNotContain("EmailInput", valid);
            Assert.Contains("Message: WE WILL SEND NEWS TO YOUR EMAIL", valid);

            game.Run("tap FacebookFollowButton", "tap TwitterFollowButton", "wait 3");
            Assert.Contains("OpenURL: https://www.facebook.com/", game.Log);
            Assert.Contains("OpenURL: https://twitter.com/", game.Log);
            Assert.Contains("ShareReward: SHARE AND GET 3 STAMPS", valid);
            string shared = game.Run("tap TwitterShareButton", "wait 1", "screen");
            Assert.DoesNotContain("ShareReward", shared);
            Assert.Contains("Message: YOU FOUND 3 NEW STAMPS", shared);
            // A second share the same day still opens the share sheet but gives no stamps.
            game.Run("tap TwitterShareButton", "wait 4");
            Assert.Equal(2, AndroidDevice.Shares.Count);
            Assert.Equal(3, Challenge.CurrentStamps());
        }

        [Fact]
        public void OnTheCollectionDateStampsTurnIntoHintsAndTheButtonHides()
        {
            using TestGame game = Begin(DateTime.Today.ToString("yyyy-MM-dd"));
            // Seven stamps convert to 4 hints on the collection date.
            Challenge.AddStamps(7);
            Assert.Equal(CampaignMainButton.State.Collect, ButtonState());
            Assert.Contains("EventDescription: COLLECT YOUR REWARD", game.Run("wait 1", "screen"));
            string collected = game.Run("tap EventButton", "wait 5", "screen");
            Assert.Contains("Message: YOU GOT 4 NEW HINTS", collected);
            Assert.DoesNotContain("EventButton", collected);
            Assert.Equal(0, Challenge.CurrentStamps());
            DepositRecord deposit = GameServer.Current.ReadState().accounts.Single().deposits.Last();
            // The hints are deposited on the server with reason "stamps_conversion".
            Assert.Equal((4, "stamps_conversion"), (deposit.amount, deposit.reason));
        }

        [Fact]
        public void TheFormChecksEachStepSendsAnEventAndIsPrefilledNextTime()
        {
            using TestGame game = Begin();
            // The form is off unless this private flag is set.
            CampaignManager.Instance.Set("m_showFormAlert", true);
            CompleteAllLevels();
            // Next with an empty name stays on the name field.
            Assert.Contains("NameField \"\"", game.Run("tap EventButton", "wait 0.5", "tap NextButton", "screen"));
            Assert.Contains("EmailField \"\"", game.Run("type NameField Ann", "tap NextButton", "screen"));
            // An address without a domain keeps the form on the email step.
            Assert.Contains("EmailField \"ann@\"", game.Run("type EmailField ann@", "tap NextButton", "screen"));
            // Send with an empty message stays on the message step.
            Assert.Contains("MessageField \"\"", game.Run("type EmailField ann@example.com", "tap NextButton", "tap SendButton", "screen"));
            string sent = game.Run("type MessageField Hello", "tap SendButton", "wait 1", "screen");
            Assert.Contains("alert CampaignComeBackAlert", sent);
            Assert.Contains("Ann|ann@example.com", game.Log);
            Assert.True(CampaignFormAlertView.HasSubmittedFormToday());

            // The come-back alert can open first; closing it up to three times reaches the form.
            CampaignManager.Instance.ShowFormAlert(null, null);
            string again = game.Run("screen");
            for (int i = 0; i < 3 && again.Contains("alert CampaignComeBackAlert"); i++)
            {
                again = game.Run("tap CancelButton", "wait 1", "screen");
            }
            Assert.Contains("alert CampaignFormAlert", again);
            Assert.Contains("NameField \"Ann\"", again);
        }

        [Fact]
        public void PausingWithTheChallengeOnSchedulesAReminderForTenTomorrow()
        {
            using TestGame game = Begin();
            game.Run("pause", "resume");
            var reminder = AndroidDevice.Notifications.Single(n => n.title == "New challenge");
            // The reminder is for 10:00 tomorrow; the window allows a minute early and a second
            // late.
            double expected = (DateTime.Today.AddDays(1).AddHours(10) - DateTime.Now).TotalMilliseconds;
            Assert.InRange(reminder.delayMs, expected - 60000, expected + 1000);
        }

        [Fact]
        public void RulesOfStampsRanksAndLevels()
        {
            using TestGame game = Begin();
            Assert.Null(Challenge.GetRank(0));
            // Thresholds: 1 stamp is rank 0, 10 is rank 5, 20 is rank 10; 0 stamps has no rank.
            Assert.Equal(new int?[] { 0, 5, 10 }, new[] { 1, 10, 20 }.Select(Challenge.GetRank));
            Challenge.AddStamps(15);
            Challenge.AddStamps(15);
            // Stamps are capped at 20: 15 + 15 gives 20.
            Assert.Equal(20, Challenge.CurrentStamps());

            Assert.Equal(0, Challenge.GetCurrentLevel());
            Challenge.SetLevelAsComplete(0);
            Challenge.SetLevelAsComplete(1);
            // The current level is the first one not completed.
            Assert.Equal(2, Challenge.GetCurrentLevel());

            var cache = (ChallengeDataCache)SceneKit.Get(Challenge, "m_challengeDataCache");
            cache.m_challenges["en"] = new List<ChallengeData> { Data("en", DateTime.Now.DayOfYear, 4) };
            for (int i = 0; i < 20; i++)
            {
                List<Collectable> stamps = Challenge.GetLevel(null, 0).GetCollectables();
                // The 2x2 board has four tiles; over 20 draws the 4 stamps always land on distinct
                // tiles inside it.
                Assert.Equal(4, stamps.Select(s => (s.m_xPos, s.m_yPos)).Distinct().Count(s => s.m_xPos < 2 && s.m_yPos < 2));
            }
        }

        private static ChallengeData Data(string language, int day, int stamps)
        {
            return new ChallengeData(new DailyBoardsResponse
            {
                Language = language,
                Day = day,
                Boards = new List<ServerBoardModel> { new ServerBoardModel { Board = "atsr", Words = new List<string> { "star" } } },
                StampsGivenByLevel = new List<int> { stamps },
            });
        }

        [Fact]
        public void TheCacheKeepsTheLastThreeDaysOfALanguage()
        {
            var cache = new ChallengeDataCache();
            for (int day = 1; day <= 4; day++)
            {
                cache.AddChallenge(Data("en", day, 1));
            }
            cache.AddChallenge(Data("de", 1, 1));
            ChallengeData second = Data("en", 3, 2);
            cache.AddChallenge(second);
            // Only the last three days of a language stay, so day 1 is dropped; other languages
            // are kept apart.
            Assert.Equal(new[] { false, true, true, true }, Enumerable.Range(1, 4).Select(day => cache.HasChallenge("en", day)));
            Assert.True(cache.HasChallenge("de", 1));
            // Adding a day already cached keeps the stored challenge.
            Assert.NotSame(second, cache.GetCurrentChallenge("en", 3));
        }

        [Fact]
        public void TheEventButtonStateFollowsTheDataTheDateAndTheStamps()
        {
            using TestGame game = Begin();
            Assert.Equal(CampaignMainButton.State.Timer, ButtonState());
            CompleteAllLevels();
            Assert.Equal(CampaignMainButton.State.ComeBack, ButtonState());

            Settings settings = Spitfire.Persistence.Get<Settings>("client_settings", null);
            Settings.Property challenge = settings.properties.Single(p => p.key == "Challenge");
            // The settings' collection date of 2099-12-31 becomes 1 January of this year, a date
            // already past.
            challenge.value = challenge.value.Replace("2099-12-31", DateTime.Today.ToString("yyyy-01-01"));
            Spitfire.Persistence.Put("client_settings", settings);
            // With the date past and no stamps, the button is disabled; one stamp makes it
            // Collect.
            Assert.Equal(CampaignMainButton.State.Disabled, ButtonState());
            Challenge.AddStamps(1);
            Assert.Equal(CampaignMainButton.State.Collect, ButtonState());

            ((ChallengeDataCache)SceneKit.Get(Challenge, "m_challengeDataCache")).m_challenges.Clear();
            // Without challenge data the button is disabled even with stamps.
            Assert.Equal(CampaignMainButton.State.Disabled, ButtonState());
        }
    }
}
