using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Choosing a pack and a level.</summary>
    public class PlayListTests
    {
        /// <summary>Starts the game and closes the first-start tutorial.</summary>
        internal static readonly string[] Start = { "wait 6", "back", "wait 1" };

        /// <summary>The rows of a list on screen, each with the texts under its cell.</summary>
        internal static string[] Rows(string screen, string cell)
        {
            // The text before the first cell is dropped. Each row runs up to the next cell marker,
            // so the last row also carries whatever follows it on screen.
            return screen.Split("[" + cell + "]").Skip(1).ToArray();
        }

        [Fact]
        public void AFreshPlayerSeesTheFirstPackOpenAndTheRestLocked()
        {
            using (var game = TestGame.Quiet())
            {
                string[] packs = Rows(game.Run(Start.Concat(new[] { "tap PlayButton", "screen" }).ToArray()), "PackCell");
                Assert.Equal(4, packs.Length);
                Assert.Contains("Title: STARTER", packs[0]);
                Assert.Contains("BRAIN POINTS: 29", packs[0]);
                Assert.DoesNotContain("LOCKED", packs[0]);
                Assert.All(packs.Skip(1), row => Assert.Contains("LOCKED", row));

                // Tapping a locked pack keeps the pack list on screen.
                Assert.Contains("view: PackListView", game.Run("tap PackCell 2", "screen"));
                string[] levels = Rows(game.Run("tap PackCell 1", "screen"), "LevelCell");
                Assert.Equal(10, levels.Length);
                Assert.Contains("LEVEL 1", levels[0]);
                Assert.Contains("NOT SOLVED", levels[0]);
                Assert.DoesNotContain("LOCKED", levels[0]);
                Assert.All(levels.Skip(1), row => Assert.Contains("LOCKED", row));
                Assert.Contains("game/solved-counts", game.Log);
                // Tapping a locked level keeps the level list on screen.
                Assert.Contains("view: LevelListView", game.Run("tap LevelCell 3", "screen"));

                // The puzzle-sized preview renders with no target texture, both times it is asked
                // for. The texture is back only after switching off and a short wait.
                BoardPreview preview = BoardPreview.Instance;
                preview.SetSize(true);
                RenderTexture puzzleSized = preview.PreviewCamera.targetTexture;
                preview.SetSize(true);
                RenderTexture second = preview.PreviewCamera.targetTexture;
                preview.SetSize(false);
                game.Run("wait 0.1");
                Assert.True(puzzleSized == null && second == null);
                Assert.True(preview.PreviewCamera.targetTexture != null);
            }
        }

        [Fact]
        public void APacksBrainSizeSumsItsBoardsScaledByThePackNumber()
        {
            Pack pack = UnityEngine.ScriptableObject.CreateInstance<Pack>();
            pack.Id = 1;
            pack.Levels = new List<Level>();
            foreach (string board in new[] { "abcdefghi", "abcdefghijklmnop" })
            {
                Level level = UnityEngine.ScriptableObject.CreateInstance<Level>();
                level.BoardString = board;
                pack.Levels.Add(level);
            }
            // Boards of 9 and 16 letters have sides 3 and 4. With pack Id 1 each side counts
            // twice: 2*3 + 2*4 = 14.
            Assert.Equal(2 * 3 + 2 * 4, pack.GetBrainSizeValue());
        }

        [Fact]
        public void UnlockingMovesOnlyForwardAndAPackStartsFromItsFirstLevel()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run(Start.Concat(new[] { "tap PlayButton" }).ToArray());
                LevelManager levels = LevelManager.Instance;
                PlayerProgress progress = UserProperties.Instance.playerProgress;
                int solved = levels.GetPack(0).Levels[0].SolvedCount;

                // Unlocking level 1 of pack 0 moves the current level and adds one to the solved
                // count of level 0.
                levels.UnlockLevel(0, 1);
                Assert.Equal(1, progress.GetCurrentLevelInPack());
                Assert.Equal(solved + 1, levels.GetPack(0).Levels[0].SolvedCount);
                // A level behind the current one, or one in a pack not yet unlocked, leaves
                // progress where it is.
                levels.UnlockLevel(0, 0);
                levels.UnlockLevel(1, 2);
                Assert.Equal(1, progress.GetCurrentLevelInPack());
                Assert.Equal(0, progress.GetCurrentPack());
                Assert.Equal(1, levels.GetGlobalLevelNumber());

                // Unlocking a pack starts it from level 0 and marks the first pack as completed.
                levels.UnlockPack(1);
                Assert.Equal(1, progress.GetCurrentPack());
                Assert.Equal(0, progress.GetCurrentLevelInPack());
                Assert.True(progress.firstPackCompleted);
                levels.UnlockLevel(1, 2);
                // Packs hold 10 levels here, so pack 1, level 2 is global level 10 + 2.
                Assert.Equal(10 + 2, levels.GetGlobalLevelNumber());
                // Unlocking an earlier pack does not move progress back.
                levels.UnlockPack(0);
                Assert.Equal(1, progress.GetCurrentPack());
            }
        }
    }

    /// <summary>Playing a level: the board, word tracing and level completion.</summary>
    public class PlayBoardTests
    {
        /// <summary>Starts the game and opens the given level (1-based) of pack 1.</summary>
        internal static string Open(TestGame game, int level)
        {
            // The wait lets the board build before the screen is read.
            return game.Run(PlayListTests.Start.Concat(new[] { "tap PlayButton", "tap PackCell 1", "tap LevelCell " + level, "wait 1", "screen" }).ToArray());
        }

        [Fact]
        public void TracingFindsAWordDropsTheTilesAboveAndLeavesOutAMissOrAJump()
        {
            using (var game = TestGame.Quiet())
            {
                string board = Open(game, 1);
                Assert.Contains("Status: SOLVED BY 1,520 PLAYERS", board);
                // Rows print top to bottom. Traces are "row,column" with row 0 at the top, so "1,1
                // 0,0 0,1 1,0" spells B, I, R, D.
                Assert.Contains("board:\n  I R\n  D B\n", board);
                Assert.Contains("answers: ____\n", board);
                // A two-tile trace that spells no answer leaves the answers unchanged.
                Assert.Contains("answers: ____\n", game.Run("trace 0,0 0,1", "screen"));

                game.Run("trace 1,1 0,0 0,1 1,0", "wait 6");
                // 0,0 is not next to 2,1, so the trace stops at the jump and shows only "LA".
                Assert.Contains("Status: LA\n", game.Run("trace 1,2 2,1 0,0", "screen"));
                // Going back onto a tile already in the trace stops it at the first letter.
                Assert.Contains("Status: L\n", game.Run("trace 1,2 2,1 1,2", "screen"));
                string found = game.Run("trace 1,2 2,1 2,0 1,0", "wait 1", "screen");
                // Removing P and M from column H,P,M drops H to the bottom. Column S,O,A loses A
                // and becomes . S O. Column E,L,R loses L and becomes . E R.
                Assert.Contains("board:\n  . . .\n  . S E\n  H O R\n", found);
                Assert.Contains("answers: LAMP _____", found);

                BoardController controller = Object.FindObjectOfType<BoardController>();
                // Tapping a tile that is already found starts no selection.
                Object.FindObjectsOfType<TileController>().First(t => t.found).OnPointerDown();
                Assert.Equal("", controller.gameController.wordSelectionString);
                Assert.True(controller.HasPossibleSolution(new[] { "lamp", "horse" }));
                Assert.False(controller.HasPossibleSolution(new[] { "lamp", "cat" }));
            }
        }

        [Fact]
        public void FindingEveryWordCompletesTheLevelAndOpensTheNext()
        {
            using (var game = TestGame.Quiet())
            {
                Open(game, 1);
                UserProperties.Instance.playerProgress.hints = 0;
                Assert.Contains("view: StoreView", game.Run("tap SettingsButton", "back", "tap HintButton", "wait 0.5", "screen"));
                // The wait lets the completion screen come up. A 2x2 board in pack 0 gives
                // BrainSize 2.
                string complete = game.Run("back", "trace 1,1 0,0 0,1 1,0", "wait 2.5", "screen");
                Assert.Contains("view: LevelCompleteView", complete);
                Assert.Contains("BrainSize: 2\n", complete);
                // Without any tap, the next level opens after the completion screen.
                string next = game.Run("wait 4", "screen");
                Assert.Contains("view: BoardView", next);
                Assert.Contains("board:\n  H S E\n", next);

                string[] levels = PlayListTests.Rows(game.Run("back", "screen"), "LevelCell");
                Assert.Contains("SOLVED WITHOUT HINTS", levels[0]);
                Assert.DoesNotContain("LOCKED", levels[1]);
                Assert.Contains("LOCKED", levels[2]);
                JObject server = JObject.Parse(File.ReadAllText(Path.Combine(game.DataFolder, "server_state.json")));
                // Server solved counts are keyed "language/pack/level", all 0-based.
                Assert.Equal(1, (int)server["solvedCounts"]["en/0/0"]);
                Assert.Contains("game/level/completed", game.Log);

                // Leaving a level part-way keeps the words already found when it is reopened.
                game.Run("tap LevelCell 2", "wait 1", "trace 1,2 2,1 2,0 1,0", "back");
                Assert.Contains("answers: LAMP _____", game.Run("tap LevelCell 2", "wait 1", "screen"));
            }
        }

        [Fact]
        public void AGridTracesThroughAllEightNeighboursButNotAcrossItsEdgesOrACellTwice()
        {
            var grid = new Grid(3, 3);
            string letters = "abcdefghi";
            for (int i = 0; i < 9; i++)
            {
                // The first index is the column and the second the row, so the letters fill row by
                // row: abc, def, ghi.
                grid[i % 3, i / 3] = letters[i];
            }
            // A spiral from the centre through all eight neighbours. The uppercase E matches the
            // lowercase e.
            Assert.True(grid.ContainsSequence("EABCFIHGD"));
            Assert.True(grid.ContainsSequence("ceg"));
            // c ends row 0 and d starts row 1, but the rows do not wrap.
            Assert.False(grid.ContainsSequence("cd"));
            // a and g are two rows apart in the same column. The grid does not wrap top to bottom.
            Assert.False(grid.ContainsSequence("ag"));
            // A trace cannot use a cell twice.
            Assert.False(grid.ContainsSequence("aba"));
            Assert.False(grid.ContainsSequence("x"));
        }

        [Fact]
        public void AnAnswerCountsOnceAndAShownDiscoveredWordOnceWhenGuessed()
        {
            AnswerController answers = new GameObject("Answers").AddComponent<AnswerController>();
            answers.Set("words", new List<string> { "bird", "cat" }).Set("wordCompleted", new bool[2]).Set("wordCounted", new bool[2]);
            answers.showDiscoveredWords = false;
            // Matching ignores case, and a word counts only once, so the second ask for "bird"
            // fails.
            Assert.True(answers.HasWord("BIRD"));
            Assert.False(answers.HasWord("bird"));
            Assert.False(answers.HasWord("dog"));
            // A completed word that has not been counted yet counts once when guessed. A word
            // counted earlier never counts again.
            answers.showDiscoveredWords = true;
            answers.Set("wordCompleted", new[] { true, true });
            Assert.True(answers.HasWord("cat"));
            Assert.False(answers.HasWord("cat"));
            Assert.False(answers.HasWord("bird"));
            Assert.True(answers.HasCompletedLevel());
        }

        [Fact]
        public void TheBrainRewardGrowsWithThePackAndTheBoardSide()
        {
            Level level = ScriptableObject.CreateInstance<Level>();
            level.BoardString = "abcdefghijklmnop";
            level.PackId = 1;
            WBGameController game = new GameObject("Game").AddComponent<WBGameController>();
            game.Set("m_currentLevelData", level);
            // The reward method is private and found by name, so renaming it breaks this test.
            // Side 4 at PackId 1 gives 8.
            var reward = typeof(WBGameController).GetMethod("CalculateRewardedBrainSize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.Equal(8, reward.Invoke(game, null));
        }
    }

    /// <summary>Hints, reset and the stuck board.</summary>
    public class PlayHintTests
    {
        /// <summary>A returning player: the server holds the last level completed, a test's own placing of progress.</summary>
        internal static TestGame Returning(int pack, int lastLevel)
        {
            // The first run creates the data folder and a server state with an account whose
            // progress can be edited.
            string folder;
            using (var first = TestGame.Quiet())
            {
                first.Run("wait 6");
                folder = first.DataFolder;
            }
            string path = Path.Combine(folder, "server_state.json");
            JObject state = JObject.Parse(File.ReadAllText(path));
            // Replaces the whole progress list with a single "en" entry.
            state["accounts"][0]["progress"] = JArray.FromObject(new[] { new { Language = "en", CurrentPack = pack, CurrentLevelInPack = lastLevel } });
            File.WriteAllText(path, state.ToString());
            var game = new TestGame(folder);
            game.Run("wait 6");
            return game;
        }

        private static JToken ServerAccount(TestGame game)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(game.DataFolder, "server_state.json")))["accounts"][0];
        }

        [Fact]
        public void AHintRevealsALetterAndSpendsOneUntilEveryLetterShows()
        {
            using (var game = TestGame.Quiet())
            {
                PlayBoardTests.Open(game, 1);
                // The first hint shows the first letter of the first word. Hints go from 10 to 9,
                // and wallet "7" on the server follows them.
                string hinted = game.Run("tap HintButton", "wait 1", "screen");
                Assert.Contains("answers: B___", hinted);
                Assert.Contains("HintCount: Hints: 9", hinted);
                Assert.Equal(9, UserProperties.Instance.playerProgress.hints);
                Assert.Equal(9f, (float)ServerAccount(game)["wallets"]["7"]);
                Assert.Equal("1", (string)ServerAccount(game)["usedHints"][0]["UsedHints"]);

                // Revealed letters are kept when the level is reopened.
                Assert.Contains("answers: B___", game.Run("back", "tap LevelCell 1", "wait 1", "screen"));
                // After "B" only three letters are hidden, so the fourth tap spends nothing: 9 - 3
                // = 6.
                string all = game.Run("tap HintButton", "tap HintButton", "tap HintButton", "tap HintButton", "wait 1", "screen");
                Assert.Contains("answers: BIRD", all);
                Assert.Contains("HintCount: Hints: 6", all);
                Assert.Equal(6f, (float)ServerAccount(game)["wallets"]["7"]);
            }
        }

        [Fact]
        public void HintsGoToTheWordWithFewestShownAndSurviveAReset()
        {
            using (var game = TestGame.Quiet())
            {
                PlayBoardTests.Open(game, 1);
                game.Run("trace 1,1 0,0 0,1 1,0", "wait 6");
                // Each hint goes to the word with the fewest letters shown, and a tie goes to the
                // earlier word: L, then H, then A.
                Assert.Contains("answers: LA__ H____", game.Run("tap HintButton", "tap HintButton", "tap HintButton", "wait 1", "screen"));
                game.Run("trace 1,2 2,1 2,0 1,0", "wait 2");
                // Reset rebuilds the full board but keeps found words and hints. The timer keeps
                // counting through the reset.
                string reset = game.Run("tap ResetButton", "wait 1", "screen");
                Assert.Contains("board:\n  H S E\n  P O L\n  M A R\n", reset);
                Assert.Contains("answers: LAMP H____", reset);
                Assert.True(Object.FindObjectOfType<LevelTimer>().duration >= 2);
            }
        }

        [Fact]
        public void AStuckBoardSpinsTheResetButtonUntilReset()
        {
            using (TestGame game = Returning(1, 1))
            {
                game.Run("tap PlayButton", "tap PackCell 2", "tap LevelCell 3", "wait 1");
                SpinImage spin = Object.FindObjectOfType<SpinImage>();
                // These traces leave the board with no word left to make.
                game.Run("trace 1,3 1,2 2,3 2,2 1,1 1,0", "wait 1", "trace 3,3 2,3 2,2 3,2", "wait 1");
                // The spin starts only after a delay.
                Assert.Null(SceneKit.Get(spin, "rotate"));
                game.Run("wait 2");
                Assert.True(((Sequence)SceneKit.Get(spin, "rotate")).IsPlaying());
                Assert.False(Object.FindObjectOfType<BoardController>().HasPossibleSolution(new[] { "garden", "flower", "seed" }));
                game.Run("tap ResetButton", "wait 1");
                Assert.False(((Sequence)SceneKit.Get(spin, "rotate")).IsActive());
            }
        }

        [Fact]
        public void UsedHintsParseMergeAndPrintPerWord()
        {
            // The empty entry after the last comma counts as a word with 0 hints.
            var hints = new ParsedUsedHints("0,2,");
            Assert.Equal(3, hints.WordCount);
            Assert.Equal(2, hints.TotalCount);
            // Merge keeps the larger count for each word and lengthens to the longer list. It
            // changes "hints" itself, as the next lines show.
            Assert.Equal("1,2,0,3", hints.Merge(new ParsedUsedHints("1,0,0,3")).ToString());
            // An index past the end reads as 0.
            Assert.Equal(0, hints.GetHintsForWordIndex(9));
            // Setting index 5 fills index 4 with 0.
            Assert.Equal("1,2,0,3,0,1", hints.SetHintsForWordIndex(5, 1).ToString());
        }

        [Fact]
        public void AnOldHintTotalIsSpreadOverTheWordsAndTheTimerResumesOnlyOnTheCurrentLevel()
        {
            using (var game = TestGame.Quiet())
            {
                PlayBoardTests.Open(game, 1);
                var progress = new PlayerProgress();
                progress.usedHints.Add(new UsedHint("en", 0, 2, 5));
                // A total of 5 over a level with 3 words spreads as 2, 2, 1, with the remainder on
                // the first words.
                Assert.Equal("2,2,1", progress.ParsedUsedHintsOnLevel(LevelManager.Instance.GetLevel(0, 2)).ToString());

                game.Run("trace 1,1 0,0 0,1 1,0", "wait 6", "back");
                // The saved time applies only to the level currently in progress. Level 1 is
                // already solved, and level 2 resumes at 42 plus the time since opening.
                PlayerPrefs.SetInt("lastLevelTimePlayedKey", 42);
                game.Run("tap LevelCell 1", "wait 0.5");
                Assert.NotEqual(42, Object.FindObjectOfType<LevelTimer>().duration);
                game.Run("back", "tap LevelCell 2", "wait 0.5");
                Assert.InRange(Object.FindObjectOfType<LevelTimer>().duration, 42, 43);
            }
        }
    }

    /// <summary>Completing a pack and the whole game.</summary>
    public class PlayPackTests
    {
        [Fact]
        public void FinishingAPackGivesItsBonusDoubledByASharedPostAndOpensTheNextPack()
        {
            using (TestGame game = PlayHintTests.Returning(0, 8))
            {
                game.Run("tap PlayButton", "tap PackCell 1", "tap LevelCell 10", "wait 1");
                string done = game.Run("trace 1,0 2,0 1,1 0,2", "trace 2,0 2,1 1,1 2,2 1,2", "wait 5", "screen");
                Assert.Contains("view: PackCompleteView", done);
                Assert.Contains("Header: You solved the STARTER pack!", done);
                // The pack bonus of 3 hints is doubled to 6 by the share below, and 10 + 6 gives
                // the 16 shown later.
                Assert.Contains("Bonus: Bonus: 3 hints", done);

                game.Run("tap TwitterShareButton");
                Assert.Contains("shareText(com.twitter.android, I was the 1118th to solve the Starter pack!)", game.Log);
                string next = game.Run("tap NextButton", "wait 1", "screen");
                Assert.Contains("Bonus: NOVICE", next);
                Assert.Contains("YOU GOT 6 NEW HINTS", next);
                string board = game.Run("wait 3", "screen");
                Assert.Contains("view: BoardView", board);
                Assert.Contains("board:\n  E E T\n", board);
                Assert.Contains("HintCount: Hints: 16", board);
                Assert.Contains("\"Amount\":6,\"Reason\":\"pack_complete\"", game.Log);

                string[] packs = PlayListTests.Rows(game.Run("back", "back", "screen"), "PackCell");
                Assert.DoesNotContain("LOCKED", packs[0]);
                Assert.DoesNotContain("LOCKED", packs[1]);
                Assert.Contains("LOCKED", packs[2]);
            }
        }

        [Fact]
        public void FinishingTheLastPackShowsTheGameCompleteAndAReplayShowsNoPackComplete()
        {
            using (TestGame game = PlayHintTests.Returning(2, 18))
            {
                // From pack 3 on the rate prompt opens at the start; LATER closes it.
                game.Run("tap CancelButton", "tap PlayButton", "tap PackCell 3", "tap LevelCell 20", "wait 1");
                string packDone = game.Run("trace 3,0 2,1 3,2 3,1 2,2 1,2 0,2", "trace 1,3 1,4 2,3 3,4 4,4 3,3 4,2", "trace 1,0 2,0 3,1 2,1 3,0 4,1 4,0", "trace 4,3 3,3 4,4 3,4", "wait 5", "screen");
                Assert.Contains("view: PackCompleteView", packDone);
                Assert.Contains("Header: You solved the THINKER pack!", packDone);
                game.Run("tap TwitterShareButton");
                Assert.Contains("shareText(com.twitter.android, I was the 707th to solve the Thinker pack!)", game.Log);
                Assert.Contains("board:\n  U N O S\n", game.Run("tap NextButton", "wait 4", "screen"));

                // Puts progress straight onto the last level of the fourth pack.
                LevelManager.Instance.UnlockLevel(3, 19);
                game.Run("back", "back", "tap PackCell 4", "tap LevelCell 20", "wait 1");
                string done = game.Run("trace 1,1 0,2 0,3 1,2 2,2 3,2 3,3 2,4", "trace 2,4 1,4 2,3 3,3 3,4 4,4 4,3", "trace 4,0 4,1 4,2 3,1 3,0", "trace 2,0 3,0 4,0 4,1 3,1", "wait 6", "screen");
                Assert.Contains("view: GameCompleteView", done);
                string main = game.Run("tap StartOverButton", "wait 1", "screen");
                Assert.Contains("view: MainView", main);
                Assert.Contains("YOU GOT 3 NEW HINTS", main);

                game.Run("tap PlayButton", "tap PackCell 1", "tap LevelCell 10", "wait 1");
                string replay = game.Run("trace 1,0 2,0 1,1 0,2", "trace 2,0 2,1 1,1 2,2 1,2", "wait 6", "screen");
                Assert.Contains("view: BoardView", replay);
                // The whole log holds a single pack-complete push, so replaying pack 1's last
                // level shows none.
                Assert.Single(game.Log.Split("push PackCompleteView").Skip(1));
            }
        }

        [Fact]
        public void OnlyALevelOrPackNotYetPassedCountsAsAFirstCompletion()
        {
            using (var game = TestGame.Quiet())
            {
                PlayBoardTests.Open(game, 1);
                // Current position is pack 1, level 1. Pack 0 is already passed. In pack 1 only
                // level 0 is passed, so pack 1 is still a first completion there.
                UserProperties.Instance.playerProgress.SetCurrentPack(1);
                UserProperties.Instance.playerProgress.SetCurrentLevelInPack(1);
                WBGameController controller = Object.FindObjectOfType<WBGameController>();
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                System.Func<int, int, string> firsts = (pack, level) =>
                {
                    controller.Set("m_currentLevelData", LevelManager.Instance.GetLevel(pack, level));
                    return typeof(WBGameController).GetMethod("IsFirstTimeLevelCompleted", flags).Invoke(controller, null) + " "
                        + typeof(WBGameController).GetMethod("IsFirstTimePackCompleted", flags).Invoke(controller, null);
                };
                Assert.Equal("False False", firsts(0, 2));
                Assert.Equal("False True", firsts(1, 0));
                Assert.Equal("True True", firsts(1, 1));
            }
        }
    }
}
