using System.Collections.Generic;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Lays a level's letters out as tiles, grows the traced selection one neighbouring tile at a
/// time, and on release either sends the found word's tiles to the answer row (where they stay
/// until the board is cleared), dropping the tiles above into the gaps, or shakes the selection
/// back.
/// </summary>
public class BoardController : MonoBehaviour
{
	public LevelTimer levelTimer;
	public WBGameController gameController;

	[SerializeField]
	private GameObject m_tilePrefab;

	[SerializeField]
	private RectTransform m_tileParent;

	[Tooltip("Shown on the cells that hide a collectable.")]
	[SerializeField]
	private GameObject m_collectablePrefab;

	[SerializeField]
	private CollectableButton m_collectableButton;

	[Tooltip("Delay between the intro animations of two tiles.")]
	[SerializeField]
	private float m_introDelayStep = 0.04f;

	[SerializeField]
	private float m_flyDelayStep = 0.06f;

	private Level m_level;
	private Board m_board;
	private readonly List<TileController> m_selection = new List<TileController>();
	private readonly List<string> m_foundWords = new List<string>();

	public void InitBoard(Level level)
	{
		m_level = level;
		m_board = new Board(level.Width, level.Height);
		level.Board = m_board;
		m_foundWords.Clear();
		m_selection.Clear();
	}

	public void DisplayBoard()
	{
		RemoveExistingTiles();
		m_board = new Board(m_level.Width, m_level.Height);
		m_level.Board = m_board;
		m_foundWords.Clear();
		m_selection.Clear();

		float size = Mathf.Min(m_tileParent.sizeDelta.x / m_level.Width, m_tileParent.sizeDelta.y / m_level.Height);
		ThemeModel theme = m_level.IsChallenge() ? Singleton<CampaignManager>.Instance.CampaignTheme() : Singleton<CampaignManager>.Instance.DefaultTheme();
		bool upperCase = Singleton<Localization>.Instance.language.value != "el";

		int index = 0;
		for (int row = 0; row < m_level.Height; row++)
		{
			for (int column = 0; column < m_level.Width; column++)
			{
				string letter = m_level.BoardString.Substring(row * m_level.Width + column, 1);
				if (letter == "_")
				{
					continue;
				}
				GameObject tileObject = Instantiate(m_tilePrefab, m_tileParent, false);
				tileObject.name = "Tile " + row + "," + column;
				tileObject.transform.localPosition = CellPosition(row, column, size);
				tileObject.SetActive(true);

				TileController tile = tileObject.GetComponent<TileController>();
				tile.board = this;
				tile.row = tile.origRow = row;
				tile.column = tile.origColumn = column;
				tile.letter = upperCase ? letter.ToUpper() : letter;
				tile.size = size;
				tile.origScale = size / 100f;
				tile.found = false;
				tileObject.GetComponentInChildren<Text>().text = tile.letter;
				tile.ApplyTheme(theme);
				AddReleaseTrigger(tileObject);

				if (m_collectablePrefab != null && m_level.HasCollectableAtPosition(column, row))
				{
					Instantiate(m_collectablePrefab, tileObject.transform, false).SetActive(true);
				}

				m_board[row, column] = tile;
				tile.AnimateInit(index * m_introDelayStep);
				index++;
			}
		}
	}

	public void RemoveExistingTiles()
	{
		m_selection.Clear();
		foreach (Transform child in m_tileParent)
		{
			child.DOKill();
			Destroy(child.gameObject);
		}
		if (m_board != null)
		{
			m_board = new Board(m_board.Width, m_board.Height);
		}
	}

	/// <summary>
	/// A tile that touches the last selected one (any of eight directions) and is not selected yet
	/// grows the selection; going back onto the tile before the last unselects the last. Other
	/// tiles are ignored.
	/// </summary>
	public void TrySelect(TileController tile)
	{
		if (tile.found)
		{
			return;
		}
		if (m_selection.Count == 0)
		{
			Select(tile);
			return;
		}
		TileController last = m_selection[m_selection.Count - 1];
		if (m_selection.Count > 1 && tile == m_selection[m_selection.Count - 2])
		{
			m_selection.RemoveAt(m_selection.Count - 1);
			last.SetSelected(false, false);
			gameController.RemoveLastLetter();
			return;
		}
		if (!tile.selected && Mathf.Abs(tile.row - last.row) <= 1 && Mathf.Abs(tile.column - last.column) <= 1)
		{
			Select(tile);
		}
	}

	private void Select(TileController tile)
	{
		m_selection.Add(tile);
		tile.SetSelected(true, false);
		gameController.AddLetterToWord(tile.letter);
	}

	/// <summary>
	/// The pointer is released: the traced word is checked and the selection ends.
	/// </summary>
	public void ReleaseSelection()
	{
		if (m_selection.Count == 0)
		{
			return;
		}
		List<TileController> selection = new List<TileController>(m_selection);
		m_selection.Clear();
		string word = gameController.wordSelectionString;

		if (gameController.CheckWord())
		{
			m_foundWords.Add(word);
			for (int i = 0; i < selection.Count; i++)
			{
				TileController tile = selection[i];
				tile.found = true;
				if (m_collectableButton != null && m_level.HasCollectableAtPosition(tile.origColumn, tile.origRow))
				{
					m_collectableButton.ShowCollectEffect();
					m_collectableButton.TextController.AddCachedStampAndUpdate();
				}
				Transform answerTile = gameController.GetAnswerTileTransformForLetter(tile.letter);
				float delay = i * m_flyDelayStep;
				if (answerTile != null)
				{
					tile.AnimateToAnswerTile(delay, answerTile);
				}
				m_board[tile.row, tile.column] = null;
			}
			DropTiles(selection);
		}
		else
		{
			foreach (TileController tile in selection)
			{
				tile.SetSelected(false, true);
			}
		}
		gameController.ClearWord();
	}

	/// <summary>
	/// Each tile above an emptied cell drops by the number of cells emptied below it.
	/// </summary>
	private void DropTiles(List<TileController> removed)
	{
		for (int column = 0; column < m_board.Width; column++)
		{
			for (int row = m_board.Height - 1; row >= 0; row--)
			{
				TileController tile = m_board[row, column];
				if (tile == null)
				{
					continue;
				}
				int emptiedBelow = 0;
				foreach (TileController found in removed)
				{
					if (found.column == column && found.row > row)
					{
						emptiedBelow++;
					}
				}
				if (emptiedBelow > 0)
				{
					m_board[row, column] = null;
					m_board[row + emptiedBelow, column] = tile;
					tile.AnimateDrop(emptiedBelow);
				}
			}
		}
	}

	/// <summary>
	/// Whether at least one word not found yet can still be traced on the letters left.
	/// </summary>
	public bool HasPossibleSolution(string[] words)
	{
		Grid grid = new Grid(m_board.Width, m_board.Height);
		for (int row = 0; row < m_board.Height; row++)
		{
			for (int column = 0; column < m_board.Width; column++)
			{
				TileController tile = m_board[row, column];
				grid[column, row] = tile == null ? '_' : tile.letter.ToLower()[0];
			}
		}
		List<string> found = new List<string>(m_foundWords);
		foreach (string word in words)
		{
			int index = found.FindIndex(w => string.Equals(w, word, System.StringComparison.OrdinalIgnoreCase));
			if (index >= 0)
			{
				found.RemoveAt(index);
				continue;
			}
			if (grid.ContainsSequence(word))
			{
				return true;
			}
		}
		return false;
	}

	private Vector3 CellPosition(int row, int column, float size)
	{
		return new Vector3((column - (m_level.Width - 1) / 2f) * size, ((m_level.Height - 1) / 2f - row) * size, 0f);
	}

	private void AddReleaseTrigger(GameObject tileObject)
	{
		EventTrigger trigger = tileObject.GetComponent<EventTrigger>() ?? tileObject.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
		entry.callback.AddListener(data => ReleaseSelection());
		trigger.triggers.Add(entry);
	}
}
