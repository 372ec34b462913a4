/*
 * Asset holding a language code and its ordered pack array. Pack numbers used by callers are
 * positions in this array.
 */
using System;
 using UnityEngine;
 
[Serializable]
[CreateAssetMenu]
public class LevelSet : ScriptableObject
{
    [SerializeField]
    private string m_language;

	[SerializeField]
	private Pack[] m_packs;

    public string Language
    {
        get
        {
            return m_language;
        }
        set
        {
            m_language = value;
        }
    }

    public Pack[] Packs
    {
        get
        {
            return m_packs;
        }
        set
        {
            m_packs = value;
        }
    }

    public int PackCount
    {
        get
        {
            return m_packs.Length;
        }
    }
}
