/*
 * Holds one puzzle as a ScriptableObject. Its board letters, size, seed and word list are saved
 * with the asset, while type, pack and level ids, the live board, solved count, user puzzle id,
 * collectables and completion flag exist only at runtime. The level manager assigns PackId and Id
 * when a level is fetched, and the row view uses the type to pick which progress source to read
 * for it. Word and letter counts come from the word list, and collectables are looked up by grid
 * position.
 */
using Fenlera;
using System;
using System.Linq;
using System.Collections.Generic;
 using UnityEngine;

[Serializable]
[CreateAssetMenu]
public class Level : ScriptableObject
{
	public enum LevelType
	{
		Default,
		Challenge,
		UserCreated
	}

	/// <summary>
	/// Not serialized, so every loaded asset reads as Default until a caller sets it.
	/// </summary>
	[NonSerialized]
	private LevelType m_type;

	[SerializeField]
	private int m_seed;

	[SerializeField]
	private string m_boardString;

	[SerializeField]
	private string m_rawBoardString;

	/// <summary>
	/// One entry per board-string letter, giving the index of the word that letter belongs to;
	/// nothing in this class fills or reads it.
	/// </summary>
	[SerializeField]
	private List<int> m_boardStringLetterToWordIndexMap;

	[SerializeField]
    private int m_width;

	[SerializeField]
    private int m_height;

	[SerializeField]
    private List<Word> m_words;

	[NonSerialized]
	private int m_packId;

	[NonSerialized]
	private int m_id;

	[NonSerialized]
	private Board m_board;

	[NonSerialized]
	private int m_solvedCount;

	[NonSerialized]
	private string m_userPuzzleId;

	[NonSerialized]
	private List<Collectable> m_collectables = new List<Collectable>();

	[NonSerialized]
	private bool m_hasBeenPreviouslyCompleted;

	public LevelType Type
	{
		get
		{
			return m_type;
		}
		set
		{
			m_type = value;
		}
	}

	public int Seed
	{
		get
		{
			return m_seed;
		}
		set
		{
			m_seed = value;
		}
	}

	public string BoardString
	{
		get
		{
			return m_boardString;
		}
		set
		{
			m_boardString = value;
		}
	}

	public List<int> BoardStringLetterToWordIndexMap
	{
		get
		{
			return m_boardStringLetterToWordIndexMap;
		}
		set
		{
			m_boardStringLetterToWordIndexMap = value;
		}
	}

	public string RawBoardString
	{
		get
		{
			return m_rawBoardString;
		}
		set
		{
			m_rawBoardString = value;
		}
	}

	public Board Board
	{
		get
		{
			return m_board;
		}
		set
		{
			m_board = value;
		}
	}

	public int Width
	{
		get
		{
			return m_width;
		}
		set
		{
			m_width = value;
		}
	}

	public int Height
	{
		get
		{
			return m_height;
		}
		set
		{
			m_height = value;
		}
	}

	public int PackId
	{
		get
		{
			return m_packId;
		}
		set
		{
			m_packId = value;
		}
	}

	public int Id
	{
		get
		{
			return m_id;
		}
		set
		{
			m_id = value;
		}
	}

	public string UserPuzzleId
	{
		get
		{
			return m_userPuzzleId;
		}
		set
		{
			m_userPuzzleId = value;
		}
	}

	public List<Word> Words
	{
		get
		{
			return m_words;
		}
		set
		{
			m_words = value;
		}
	}

	public int SolvedCount
	{
		get
		{
			return m_solvedCount;
		}
		set
		{
			m_solvedCount = value;
		}
	}

	/// <summary>
	/// Treats an unset word list as zero words, so GetLetterCount also works on a fresh level.
	/// </summary>
	public int GetWordCount()
	{
		return (m_words != null) ? m_words.Count : 0;
	}

	public bool IsDefault()
	{
		return Type == LevelType.Default;
	}

	public bool IsChallenge()
	{
		return Type == LevelType.Challenge;
	}

	public bool IsUserCreated()
	{
		return Type == LevelType.UserCreated;
	}

	/// <summary>
	/// Replaces the word list rather than appending to it; a null array throws on Length.
	/// </summary>
	public void SetWords(string[] words)
	{
		int count = words.Length;
		m_words = new List<Word>(count);

		for (int i = 0; i < count; i++)
		{
			m_words.Add(new Word(words[i]));
		}
	}

	public void SetWords(List<string> words)
	{
		int count = words.Count;
		m_words = new List<Word>(count);

		for (int i = 0; i < count; i++)
		{
			m_words.Add(new Word(words[i]));
		}
	}

	/// <summary>
	/// Sums the text lengths of all words, so CAT and HORSE give 8; the board string is not
	/// consulted.
	/// </summary>
	public int GetLetterCount()
	{
		int letterCount = 0;
		int wordCount = GetWordCount();

		for (int i = 0; i < wordCount; i++)
		{
			letterCount += m_words[i].Text.Length;
		}

		return letterCount;
	}

	public bool HasCollectables()
	{
		return m_collectables != null && m_collectables.Count > 0;
	}

	public List<Collectable> GetCollectables()
	{
		return m_collectables;
	}

	public void SetHiddenCollectables(List<Collectable> collectables)
	{
		m_collectables = collectables;
	}

	/// <summary>
	/// Matches exact grid coordinates; if several collectables share a cell, GetCollectable returns
	/// the first in list order.
	/// </summary>
	public bool HasCollectableAtPosition(int x, int y)
	{
		return m_collectables.Any (collectable => collectable.m_xPos == x && collectable.m_yPos == y);
	}

	public Collectable GetCollectable(int x, int y)
	{
		return m_collectables.FirstOrDefault (collectable => collectable.m_xPos == x && collectable.m_yPos == y);
	}

	public bool HasBeenPreviouslyCompleted
	{
		get
		{
			return m_hasBeenPreviouslyCompleted;
		}
		set
		{
			m_hasBeenPreviouslyCompleted = value;
		}
	}
}
