/*
 * Asset for one pack: its name, sprite, id and ordered list of levels.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu]
public class Pack : ScriptableObject
{
	[SerializeField]
	private string m_name;

	[SerializeField]
    private Sprite m_sprite;

	[SerializeField]
	private int m_id;

	[SerializeField]
    private List<Level> m_levels;

	public Sprite Sprite
	{
		get
		{
			return m_sprite;
		}
		set
		{
			m_sprite = value;
		}
	}

	public string Name
	{
		get
		{
			return m_name;
		}
		set
		{
			m_name = value;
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

	public List<Level> Levels
	{
		get
		{
			return m_levels;
		}
		set
		{
			m_levels = value;
		}
	}

	public int GetLevelCount()
	{
		return m_levels.Count;
	}

	public Level GetLastLevel()
	{
		return m_levels[m_levels.Count - 1];
	}

	/// <summary>
	/// Adds (id + 1) * sqrt(board string length) per level, truncated to an int. Pack id 1 with a
	/// 16-letter board adds 2 * 4 = 8; a 9-letter board adds 2 * 3 = 6.
	/// </summary>
	public int GetBrainSizeValue()
	{
		int value = 0;
		for (int i = 0; i < GetLevelCount(); i++) 
		{
			value += (int)((m_id+1) * Mathf.Sqrt (m_levels [i].BoardString.Length) * (Mathf.Floor(1)));
		}
		return value;
	}
}
