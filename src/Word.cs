/*
 * Wraps a word's text in a serializable struct so word lists can be stored on level assets. The
 * extension turns such a list back into a plain string array in the same order.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct Word
{
    [UnityEngine.SerializeField]
    string m_text;

    public Word(string text)
    {
        m_text = text;
    }

    public string Text
    {
        get
        {
            return m_text;
        }
        set
        {
            m_text = value;
        }
    }
}

public static class WordExtension
{
    public static string[] ToStringArray(this List<Word> wordList)
    {
        int count = wordList.Count;
        string[] words = new string[count];

        for (int i = 0; i < count; i++)
        {
            words[i] = wordList[i].Text;
        }

        return words;
    }
}
