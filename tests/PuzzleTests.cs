using System.Linq;
using Syreza;
using Xunit;

namespace Tests
{
    public class PuzzleTests
    {
        /// <summary>
        /// The first step opens the create view; a caller already on that view skips it. On this
        /// 3x3 board both CAT and DOG can be traced.
        /// </summary>
        private static readonly string[] CreateCatAndDog = { "tap CreatePuzzleButton", "type SizeField 3x3", "type LettersField cat ode gsx", "type WordsField cat dog", "tap CreateButton", "wait 1" };

        [Fact]
        public void APuzzleIsCreatedOnlyWhenEveryWordCanBeTraced()
        {
            using (var game = TestGame.Quiet())
            {
                // ZEBRA cannot be traced on this board, so the view stays open and no create
                // request appears in the log.
                string screen = game.Run(PlayListTests.Start.Concat(new[] { "tap CreatePuzzleButton", "type SizeField 3x3", "type LettersField cat ode gsx", "type WordsField cat zebra", "tap CreateButton", "wait 1", "screen" }).ToArray());
                Assert.Contains("ZEBRA CANNOT BE TRACED ON THE BOARD.", screen);
                Assert.Contains("view: CreatePuzzleView", screen);
                Assert.DoesNotContain("game/puzzles/create", game.Log);
                // 65536 x 65536 = 4,294,967,296, which is one more than a 32-bit unsigned int can
                // hold. The message must show the full count rather than a wrapped value.
                Assert.Contains("THE BOARD NEEDS 4294967296 LETTERS.", game.Run("type SizeField 65536x65536", "type LettersField", "tap CreateButton", "wait 4", "screen"));

                // Still on the create view, so the opening tap is skipped.
                screen = game.Run(CreateCatAndDog.Skip(1).Append("screen").ToArray());
                Assert.Contains("view: PuzzleCreatedView", screen);
                Assert.Contains("PuzzleId: 1000", screen);
            }
        }

        [Fact]
        public void AFetchedPuzzlePlaysToItsEndAndAnUnknownIdStaysOnTheFetchView()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run(PlayListTests.Start.Concat(CreateCatAndDog).Concat(new[] { "back", "back" }).ToArray());

                string screen = game.Run("tap FetchPuzzleButton", "type PuzzleIdField 1000", "tap FetchButton", "wait 2", "screen");
                Assert.Contains("C A T", screen);
                Assert.DoesNotContain("SOLVED BY", screen);

                // Cells are given as row,column: the top row spells C A T, and 1,1 1,0 2,0 spells
                // D O G, which clears both words.
                screen = game.Run("trace 0,0 0,1 0,2", "wait 1", "trace 1,1 1,0 2,0", "wait 8", "screen");
                Assert.Contains("view: FetchPuzzleView", screen);
                Assert.Contains(",4,UserPuzzle,Completed,1000", game.Log);

                screen = game.Run("type PuzzleIdField 999", "tap FetchButton", "wait 1", "screen");
                Assert.Contains("THERE IS NO PUZZLE WITH THAT ID.", screen);
                Assert.Contains("view: FetchPuzzleView", screen);
                Assert.Contains("NO NETWORK CONNECTION.", game.Run("wait 4", "offline", "type PuzzleIdField 1000", "tap FetchButton", "wait 1", "screen"));
            }
        }

        [Fact]
        public void APuzzlesSizeGivesWidthAndHeightAndQuestionMarksAreEmptyCells()
        {
            using (var game = TestGame.Quiet())
            {
                game.Run(PlayListTests.Start);
                // Board is read row by row using Size as width x height, so "3x2" gives two rows
                // of three.
                WBGameController.OpenPuzzleLevel(new ServerPuzzleModel { PuzzleId = "7", Board = "ab?cde", Size = "3x2", Words = new System.Collections.Generic.List<string> { "abc" } });
                string screen = game.Run("wait 1", "screen");

                // A question mark in the board string becomes an empty cell, shown as a dot.
                Assert.Contains("A B .", screen);
                Assert.Contains("C D E", screen);
            }
        }
    }
}
