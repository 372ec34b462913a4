/*
 * Records which of a level's words the player has found, as indices into that level's word array,
 * and keeps them in PlayerPrefs so they survive a restart. One regular level is tracked at a time:
 * the one matching the player's current pack and level. Moving to another level discards the list.
 * Pack ids of 10000 and above are routed to separate challenge methods with their own storage
 * keys.
 */
using System;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;

public class DiscoveredWordsController : MonoBehaviour
{
    /// <summary>
    /// When false, nothing is recorded and every query returns a new empty list.
    /// </summary>
    public bool featureEnabled = true;

    /// <summary>
    /// currentLevel and currentPack name the level that discoveredWords belongs to. They are -1
    /// when nothing has been stored.
    /// </summary>
    int currentLevel;
    int currentPack;
    List<int> discoveredWords = new List<int>();

    int currentChallengeLevel;
    int currentChallengePack;
    List<int> discoveredChallengeWords = new List<int>();

    /// <summary>
    /// Saved state is loaded here. A call made before Start sees pack 0, level 0 and an empty list.
    /// </summary>
    void Start()
    {
        LoadData();
        LoadChallengeData();
    }

    public void DiscoverWord(string word, string[] words, int packId, int levelId)
    {
        // Routing example: pack 3 is a regular pack, and pack 10002 is a challenge pack.
        if (packId < 10000)
        {
            DiscoverWordForRegularLevel(word, words, packId, levelId);
        }
        else
        {
            DiscoverWordForChallengeLevel(word, words, packId, levelId);
        }
    }

    public void DiscoverWordForRegularLevel(string word, string[] words, int packId, int levelId)
    {
        if (!featureEnabled)
            return;

        // Words found on any level other than the player's current one are ignored and nothing is
        // saved.
        if (packId == UserProperties.Instance.playerProgress.GetCurrentPack() &&
            levelId == UserProperties.Instance.playerProgress.GetCurrentLevelInPack())
        {
            // A level change starts a new list. For example, if pack 2 level 5 was stored and the
            // player is now on pack 2 level 6, the old indices are dropped.
            if (levelId != currentLevel || packId != currentPack)
            {
                discoveredWords = new List<int>();
                currentLevel = levelId;
                currentPack = packId;
            }

            int index = -1;

            for (int i = 0; i < words.Length; i++)
            {
                // The comparison ignores case. The loop does not stop at a match, so if the same
                // word appears twice in words, the later index is used.
                if (words[i].ToLower() == word.ToLower())
                {
                    index = i;
                }
            }

            // An index of -1 means the word is not in the level. The Contains check stores each
            // index once.
            if (index >= 0 && !discoveredWords.Contains(index))
            {
                discoveredWords.Add(index);
            }

            // Saving happens on every call for the current level, even when no index was added.
            SaveData();

        }
    }

    public void DiscoverWordForChallengeLevel(string word, string[] words, int packId, int levelId)
    {
        if (!featureEnabled)
            return;
    }

    public List<int> GetDiscoveredWordsForLevel(int levelId, int packId)
    {
        if (packId < 10000)
        {
            return GetDiscoveredWordsForRegularLevel(levelId, packId);
        }
        else
        {
            return GetDiscoveredWordsForChallengeLevel(levelId, packId);
        }
    }

    public List<int> GetDiscoveredWordsForRegularLevel(int levelId, int packId)
    {
        if (!featureEnabled)
            return new List<int>();


        if (packId == UserProperties.Instance.playerProgress.GetCurrentPack() &&
            levelId == UserProperties.Instance.playerProgress.GetCurrentLevelInPack())
        {
            // Reading also resets and saves on a level change, so indices from an earlier level
            // are never returned for this one.
            if (levelId != currentLevel || packId != currentPack)
            {
                discoveredWords = new List<int>();
                currentLevel = levelId;
                currentPack = packId;

                SaveData();
            }

            // The field itself is returned, not a copy, so a caller that changes it changes the
            // tracked state.
            return discoveredWords;

        }

        return new List<int>();
    }

    public List<int> GetDiscoveredWordsForChallengeLevel(int levelId, int packId)
    {
        if (!featureEnabled)
            return new List<int>();

        return new List<int>();
    }

    void SaveData()
    {
        PlayerPrefs.SetInt("PlayerDiscoveredWords_PackId", currentPack);
        PlayerPrefs.SetInt("PlayerDiscoveredWords_LevelId", currentLevel);

        // Indices are joined with commas: [0, 3, 5] becomes "0,3,5", and an empty list becomes an
        // empty string.
        string wordIndices = string.Empty;
        bool addComma = false;

        foreach (int index in discoveredWords)
        {
            if (addComma)
                wordIndices += ',';

            wordIndices += index;

            addComma = true;
        }

        PlayerPrefs.SetString("PlayerDiscoveredWords_WordIndices", wordIndices);

        // Save writes the preferences to disk at once rather than waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }

    void SaveChallengeData()
    {
        PlayerPrefs.SetInt("PlayerDiscoveredWordsChallenge_PackId", currentChallengePack);
        PlayerPrefs.SetInt("PlayerDiscoveredWordsChallenge_LevelId", currentChallengeLevel);

        string wordIndices = string.Empty;
        bool addComma = false;

        foreach (int index in discoveredChallengeWords)
        {
            if (addComma)
                wordIndices += ',';

            wordIndices += index;

            addComma = true;
        }

        PlayerPrefs.SetString("PlayerDiscoveredWordsChallenge_WordIndices", wordIndices);

        PlayerPrefs.Save();
    }

    void LoadData()
    {
        if (PlayerPrefs.HasKey("PlayerDiscoveredWords_PackId"))
        {
            currentPack = PlayerPrefs.GetInt("PlayerDiscoveredWords_PackId");
        }
        else
        {
            currentPack = -1;
        }

        if (PlayerPrefs.HasKey("PlayerDiscoveredWords_LevelId"))
        {
            currentLevel = PlayerPrefs.GetInt("PlayerDiscoveredWords_LevelId");
        }
        else
        {
            currentLevel = -1;
        }

        if (PlayerPrefs.HasKey("PlayerDiscoveredWords_WordIndices"))
        {
            string wordIndices = PlayerPrefs.GetString("PlayerDiscoveredWords_WordIndices");

            // Splitting an empty string yields one empty entry, which TryParse rejects, so a
            // stored empty string loads as an empty list. Any non-numeric entry is skipped the
            // same way.
            string[] entries = wordIndices.Split(',');

            discoveredWords = new List<int>();

            foreach (string entry in entries)
            {
                int index;
                if (int.TryParse(entry, out index))
                {
                    discoveredWords.Add(index);
                }
            }
        }
        else
        {
            discoveredWords = new List<int>();
        }
    }

    /// <summary>
    /// Challenge state is loaded by the same scheme as LoadData, using its own keys.
    /// </summary>
    void LoadChallengeData()
    {
        if (PlayerPrefs.HasKey("PlayerDiscoveredWordsChallenge_PackId"))
        {
            currentChallengePack = PlayerPrefs.GetInt("PlayerDiscoveredWordsChallenge_PackId");
        }
        else
        {
            currentChallengePack = -1;
        }

        if (PlayerPrefs.HasKey("PlayerDiscoveredWordsChallenge_LevelId"))
        {
            currentChallengeLevel = PlayerPrefs.GetInt("PlayerDiscoveredWordsChallenge_LevelId");
        }
        else
        {
            currentChallengeLevel = -1;
        }

        if (PlayerPrefs.HasKey("PlayerDiscoveredWordsChallenge_WordIndices"))
        {
            string wordIndices = PlayerPrefs.GetString("PlayerDiscoveredWordsChallenge_WordIndices");

            string[] entries = wordIndices.Split(',');

            discoveredChallengeWords = new List<int>();

            foreach (string entry in entries)
            {
                int index;
                if (int.TryParse(entry, out index))
                {
                    discoveredChallengeWords.Add(index);
                }
            }
        }
        else
        {
            discoveredChallengeWords = new List<int>();
        }
    }
}
