using System;
using System.Collections.Generic;
using DavinciConnector;
using Fenlera;
using UnityEngine;

/// <summary>
/// The game's own server calls: level events, hints, solved counts and the daily boards.
/// </summary>
public class WordBrainMethods
{
    public void LevelStarted(int pack, int level, int hints, string language)
    {
        Spitfire.QueueExecutor.QueueRequest(new LevelStartedRequest { Pack = pack, Level = level, Hints = hints, Language = language });
    }

    public void LevelCompleted(int pack, int level, int hints, string language, int usedHints, int duration, int brainSize)
    {
        Spitfire.QueueExecutor.QueueRequest(new LevelCompletedRequest
        {
            Pack = pack,
            Level = level,
            Hints = hints,
            Language = language,
            UsedHints = usedHints,
            Duration = duration,
            BrainSize = brainSize
        });
    }

    /// <summary>
    /// Takes the hints from the local count against the word and saves; the server records them
    /// against the word and answers with the user state and the hint wallet after the spend.
    /// </summary>
    public void UseHints(int amount, Level level, int wordIndex, string language, Action<ServerUserStateModel, CommerceWallet> callback)
    {
        for (int i = 0; i < amount; i++)
        {
            Singleton<UserProperties>.Instance.playerProgress.UseHintOnLevel(level, wordIndex);
        }
        Singleton<UserProperties>.Instance.Save();
        Spitfire.QueueExecutor.QueueRequest<UseHintResponse>(new UseHintRequest
        {
            Amount = amount,
            Language = language,
            Pack = level.PackId,
            LevelInPack = level.Id,
            WordIndex = wordIndex,
            WordCount = level.GetWordCount(),
            LocalAmount = Singleton<UserProperties>.Instance.playerProgress.hints
        },
        (response, error) =>
        {
            if (error == null && callback != null)
            {
                callback(response.State, response.Wallet);
            }
        });
    }

    /// <summary>
    /// Adds the hints to the local count at once and deposits them with the server; the callback
    /// says whether the server accepted them.
    /// </summary>
    public void GiveHints(int amount, string reason, Action<bool> callback = null)
    {
        UserProperties userProperties = Singleton<UserProperties>.Instance;
        userProperties.playerProgress.hints += amount;
        userProperties.Save();

        Spitfire.QueueExecutor.QueueRequest<CommerceWallet>(new DepositHintsRequest
        {
            Amount = amount,
            Reason = reason,
            LocalAmount = userProperties.playerProgress.hints
        },
        (wallet, error) =>
        {
            if (error != null)
            {
                Debug.Log("GiveHints failed: " + error.Message);
            }
            if (callback != null)
            {
                callback(error == null);
            }
        });
    }

    public void GetSolvedCountsForPack(int pack, int numLevels, string language, Action<int[]> callback)
    {
        Spitfire.QueueExecutor.QueueRequest<SolvedCountsResponse>(new SolvedCountsRequest { Pack = pack, NumLevels = numLevels, Language = language }, (response, error) =>
        {
            if (error == null && callback != null)
            {
                callback(response.SolvedCounts ?? new int[0]);
            }
        });
    }

    /// <summary>
    /// Calls back with the puzzle, or null when the server does not know the id; a request that
    /// did not reach the server shows the no-network message instead.
    /// </summary>
    public void GetPuzzle(string puzzleId, Action<ServerPuzzleModel> callback)
    {
        Spitfire.QueueExecutor.QueueRequest<PuzzleResponse>(new GetPuzzleRequest { PuzzleId = puzzleId }, (response, error) =>
        {
            if (error != null && !(error is ServerError))
            {
                SnackbarHelper.ShowNoNetworkError();
                return;
            }
            callback(error == null ? response.Puzzle : null);
        });
    }

    /// <summary>
    /// Uploads a puzzle; calls back with it and the id the server gave it, or null.
    /// </summary>
    public void CreatePuzzle(string board, List<string> words, string size, Action<ServerPuzzleModel> callback)
    {
        Spitfire.QueueExecutor.QueueRequest<PuzzleResponse>(new CreatePuzzleRequest { Board = board, Words = words, Size = size }, (response, error) =>
        {
            callback(error == null ? response.Puzzle : null);
        });
    }

    /// <summary>
    /// Calls back with null when the boards could not be had.
    /// </summary>
    public void GetDailyBoards(string language, Action<DailyBoardsResponse> callback)
    {
        Spitfire.QueueExecutor.QueueRequest<DailyBoardsResponse>(new DailyBoardsRequest { Language = language }, (response, error) =>
        {
            if (callback != null)
            {
                callback(error == null ? response : null);
            }
        });
    }
}
