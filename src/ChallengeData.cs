/*
 * Stores one day's challenge for a language: boards from the server response plus per-board
 * completion flags and hint usage. These are kept as lists parallel to boards by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ChallengeData
{
    public string language;
    public int day;

    public List<ServerBoardModel> boards;
    public List<bool> completedBoards;
    public List<UsedHint> usedHints;

    /// <summary>
    /// Private, but marked JsonProperty so Newtonsoft still writes and reads it.
    /// </summary>
    [JsonProperty]
    private List<int> m_stampsGivenByLevel;

    public ChallengeData()
    {
    }

    public ChallengeData(DailyBoardsResponse dailyBoardsResponse)
    {
        m_stampsGivenByLevel = dailyBoardsResponse.StampsGivenByLevel;
        language = dailyBoardsResponse.Language;
        day = dailyBoardsResponse.Day;
        boards = dailyBoardsResponse.Boards;

        completedBoards = new List<bool>();
        usedHints = new List<UsedHint>();
        for(int i = 0; i < dailyBoardsResponse.Boards.Count; i++)
        {
            completedBoards.Add(false);
            // Each board starts uncompleted, with a UsedHint for its index carrying a count of 0.
            usedHints.Add(new UsedHint(language, day, i, 0));
        }
    }

    public bool HasStampsForChallenge()
    {
        return m_stampsGivenByLevel != null && m_stampsGivenByLevel.Count > 0;
    }

    /// <summary>
    /// Indexes the list directly, so callers check HasStampsForChallenge first; a null list or an
    /// out-of-range index throws.
    /// </summary>
    public int GetStampsForLevel(int levelIndex)
    {
        return m_stampsGivenByLevel[levelIndex];
    }
}
