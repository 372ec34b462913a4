// MainScene's views to fetch and to create a puzzle, and the puzzle-created view.
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class PuzzleViews
    {
        public static void Build(MainUi ui)
        {
            WBViewController fetchView = SceneKit.View("FetchPuzzleView", ui.Views, WBViewController.ScreenName.FetchPuzzle);
            FetchPuzzleController fetch = fetchView.gameObject.AddComponent<FetchPuzzleController>();
            fetch.Set("m_puzzleIdField", Field("PuzzleIdField", fetchView.transform));
            SceneKit.Localized(SceneKit.Button("FetchButton", fetchView.transform, fetch, "Fetch", "PLAY"), "play");

            WBViewController createdView = SceneKit.View("PuzzleCreatedView", ui.Views, WBViewController.ScreenName.PuzzleCreated);
            SceneKit.Localized(SceneKit.Label("PuzzleCreatedTitle", createdView.transform, "PUZZLE CREATED"), "puzzle_created");
            Text puzzleId = SceneKit.Label("PuzzleId", createdView.transform);

            WBViewController createView = SceneKit.View("CreatePuzzleView", ui.Views, WBViewController.ScreenName.CreatePuzzle);
            CreatePuzzleController create = createView.gameObject.AddComponent<CreatePuzzleController>();
            create.Set("m_sizeField", Field("SizeField", createView.transform))
                .Set("m_lettersField", Field("LettersField", createView.transform))
                .Set("m_wordsField", Field("WordsField", createView.transform))
                .Set("m_puzzleCreatedView", createdView)
                .Set("m_puzzleIdText", puzzleId);
            SceneKit.Localized(SceneKit.Button("CreateButton", createView.transform, create, "Create", "CREATE"), "create");
        }

        /// <summary>A text field the device's keyboard types into.</summary>
        public static NativeInputField Field(string name, Transform parent)
        {
            NativeInputField field = SceneKit.Make<NativeInputField>(name, parent);
            field.textComponent = SceneKit.Label("Text", field.transform);
            return field;
        }
    }
}
