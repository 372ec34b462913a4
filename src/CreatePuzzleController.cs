using System;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a puzzle from a board size (WxH), its letters row by row ('?' for an empty cell) and its
/// words. Every word must be traceable on the letters; a valid puzzle is uploaded and the
/// puzzle-created view shows the id the server gave it.
/// </summary>
public class CreatePuzzleController : MonoBehaviour
{
	/// <summary>
	/// Spaces, commas, slashes and newlines only group what is typed; they are dropped before the
	/// letters are counted.
	/// </summary>
	private static readonly char[] Separators = { ' ', ',', '/', '\n' };

	[SerializeField]
	private InputField m_sizeField;

	[SerializeField]
	private InputField m_lettersField;

	[SerializeField]
	private InputField m_wordsField;

	[SerializeField]
	private ViewController m_puzzleCreatedView;

	[SerializeField]
	private Text m_puzzleIdText;

	/// <summary>
	/// Static so Open needs no instance; it holds the controller that last ran Awake and is null
	/// before any has.
	/// </summary>
	private static ViewController viewController;

	private void Awake()
	{
		viewController = GetComponent<ViewController>();
	}

	public static void Open()
	{
		NavigationManager.Instance.Push(viewController);
	}

	public void Create()
	{
		Localization localization = Localization.Instance;
		// ToLower lets "X" work as well as "x", so " 5X4 " gives width 5 and height 4.
		string[] size = m_sizeField.text.Trim().ToLower().Split('x');
		int width;
		int height;
		if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width < 1 || height < 1)
		{
			FetchPuzzleController.ShowError(localization.GetString("puzzle_bad_size"));
			return;
		}
		string board = string.Concat(m_lettersField.text.Split(Separators, StringSplitOptions.RemoveEmptyEntries)).ToLower();
		// Multiplied as long so a huge size cannot overflow int and match by accident, e.g.
		// 65536x65536 would wrap to 0.
		if (board.Length != (long)width * height)
		{
			FetchPuzzleController.ShowError(localization.GetString("puzzle_bad_letters").Replace("%d", ((long)width * height).ToString()));
			return;
		}
		List<string> words = new List<string>(m_wordsField.text.ToLower().Split(Separators, StringSplitOptions.RemoveEmptyEntries));
		if (words.Count == 0)
		{
			FetchPuzzleController.ShowError(localization.GetString("puzzle_no_words"));
			return;
		}

		Grid grid = new Grid(width, height);
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// Letters run row by row: on a 3x2 board the cell (1, 1) is letter 4.
				char letter = board[y * width + x];
				// Only the grid sees '_' for an empty cell; the board uploaded below keeps the
				// typed '?'.
				grid[x, y] = letter == '?' ? '_' : letter;
			}
		}
		foreach (string word in words)
		{
			if (!grid.ContainsSequence(word))
			{
				FetchPuzzleController.ShowError(localization.GetString("puzzle_word_not_on_board").Replace("%s", word.ToUpper()));
				return;
			}
		}

		// Reached only when every word is on the board; a null puzzle in the callback means the
		// upload failed.
		Spitfire.WordBrainMethods.CreatePuzzle(board, words, width + "x" + height, puzzle =>
		{
			if (puzzle == null)
			{
				FetchPuzzleController.ShowError(localization.GetString("puzzle_not_created"));
				return;
			}
			m_puzzleIdText.text = puzzle.PuzzleId;
			NavigationManager.Instance.Push(m_puzzleCreatedView);
		});
	}
}
