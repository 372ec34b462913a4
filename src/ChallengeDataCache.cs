/*
 * Keeps recent ChallengeData per language in memory. AddChallenge appends a day only if that
 * language has no entry for it yet, and drops the earliest added entry once a list passes three.
 * Lookups find a day by linear search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fenlera;

public class ChallengeDataCache
{
    // key is language
    // Challenges allow for multiple but only 3 stored (cyclic)
    public Dictionary<string, List<ChallengeData>> m_challenges;

    public ChallengeDataCache()
    {
        m_challenges = new Dictionary<string, List<ChallengeData>>();
    }

    public void AddChallenge(ChallengeData challengeData)
    {
        if(!m_challenges.ContainsKey(challengeData.language))
        {
            m_challenges[challengeData.language] = new List<ChallengeData>();
        }

        var challengeList = m_challenges[challengeData.language];
        // A second challenge for a day already stored is ignored, and the first one is kept.
        var data = GetChallengeForLangAndDay(challengeList, challengeData.day);
        if(data == null)
        {
            challengeList.Add(challengeData);

            // cycle challenges
            if(challengeList.Count > 3)
            {
                // Index 0 is the earliest added: with days 10, 11 and 12 stored, adding 13 leaves
                // 11, 12 and 13.
                challengeList.RemoveAt(0);
            }
        }
    }

    private ChallengeData GetChallengeForLangAndDay(List<ChallengeData> challenges, int day)
    {
        if(challenges == null)
        {
            return null;
        }

        return challenges.Find(challenge => challenge.day == day);
    }

    public bool HasChallenge(string currentLang, int currentDay)
    {
        if(!m_challenges.ContainsKey(currentLang))
        {
            return false;
        }

        return GetChallengeForLangAndDay(m_challenges[currentLang], currentDay) != null;
    }

    public ChallengeData GetCurrentChallenge()
    {
        var currentLang = Localization.Instance.language.value;
        var day = DateTime.Now.DayOfYear;

        // Uses the dictionary indexer, so a language with nothing stored throws
        // KeyNotFoundException; HasChallenge checks the key first. The overload below behaves the
        // same.
        return GetChallengeForLangAndDay(m_challenges[currentLang], day);
    }

    public ChallengeData GetCurrentChallenge(string currentLang, int currentDay)
    {
        return GetChallengeForLangAndDay(m_challenges[currentLang], currentDay);
    }
}
