using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the server for a puzzle by its id and plays it; an empty or unknown id shows an error and
/// the view stays.
/// </summary>
public class FetchPuzzleController : MonoBehaviour
{
	[SerializeField]
	private InputField m_puzzleIdField;

	private static ViewController viewController;

	private void Awake()
	{
		viewController = GetComponent<ViewController>();
	}

	public static void Open()
	{
		NavigationManager.Instance.Push(viewController);
	}

	public void Fetch()
	{
		string puzzleId = m_puzzleIdField.text.Trim();
		if (puzzleId.IsNullOrEmpty())
		{
			ShowError(Localization.Instance.GetString("puzzle_id_missing"));
			return;
		}
		Spitfire.WordBrainMethods.GetPuzzle(puzzleId, puzzle =>
		{
			if (puzzle == null)
			{
				ShowError(Localization.Instance.GetString("puzzle_not_found"));
				return;
			}
			WBGameController.OpenPuzzleLevel(puzzle);
		});
	}

	public static void ShowError(string message)
	{
		SnackbarManager.Instance.Show(new SnackbarData { message = message, type = SnackbarType.Error });
	}
}
