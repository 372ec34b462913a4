/*
 * Runs one word-puzzle session. It opens a level from a level manager or from a server puzzle,
 * sets up the board and answers, collects the selected letters, checks words, spends hints, and on
 * completion awards rewards and moves to the next level or pack, or back out. The static Open
 * methods act through a view controller cached in Awake, so an instance must have woken first.
 * Flow goes Initialize or InitUserCreatedLevel → DoInit → InitLevel and DisplayBoard. Then
 * CheckWord → LevelCompleted → StartBrainSwipeWithDelay, whose completion-screen events decide
 * between loading the next level in the background and showing pack, game or challenge completion.
 * Most steps branch on whether the level is default, challenge or user-created.
 */
using Syreza;
using Davinci;
using DavinciConnector;
using DG.Tweening;
using Fabric.Answers;
using Fenlera;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WBGameController : MonoBehaviourBase
{
	[SerializeField]
	protected BoardController boardController;

	[SerializeField]
	public AnswerController answerController;

	[SerializeField]
	protected BoardStatusText boardStatusText;

	[Tooltip("Optional audio file to play when hint used.")]
	[SerializeField]
	private AudioClip hintUsedAudio;

	[Tooltip("The controller for the hint button")]
	[SerializeField]
	private HintAmountController hintController;

	[Tooltip("'Word To Find' tutorial text above answer grid")]
	[SerializeField]
	protected Text wordToFind;

	[SerializeField]
    [Tooltip("The controller showing previously found words")]
    private DiscoveredWordsController discoveredWordsController;

	[SerializeField]
	[Tooltip("Duration (in seconds) after the board is completed before checking board isn't broken from an unsolvable state")]
	private float solutionCheckDelay = 2f;

	[HideInInspector]
	public string wordSelectionString;

	/// <summary>
	/// viewController is static so the static Open methods can reach it. Each Awake overwrites it,
	/// so it holds the last instance to wake.
	/// </summary>
	protected static WBViewController viewController;

	[SerializeField]
	protected Level m_currentLevelData;
	/// <summary>
	/// Reset in InitLevel and reported in LevelCompleted.
	/// </summary>
	protected int m_usedHintsForSession = 0;

	private UserProperties m_userProperties;
	private Localization m_localisation;

	[SerializeField]
	protected CanvasGroup gameViewCanvasGroup;

	/// <summary>
	/// Both flags are set in the will-hide handler and read in the hidden handler, so the two
	/// handlers act on the same decision.
	/// </summary>
	private bool m_completedPack = false;
	private bool m_firstTimePackCompleted = false;

	/// <summary>
	/// The pending delayed broken-board check, restarted on each found word.
	/// </summary>
	private Coroutine m_checkBoardBroken;

	private ILevelManager m_levelManager;

	[Tooltip("Triggered when the board is in an unsolvable state")]
	[SerializeField]
	private UnityEvent OnBoardBroken;

	public int CurrentPackId
	{
		get
		{
			return m_currentLevelData.PackId;
		}
	}

	public int CurrentLevelId
	{
		get
		{
			return m_currentLevelData.Id;
		}
	}

	void Awake()
    {
        viewController = GetComponent<WBViewController>();
    }

	void Start()
    {
        m_userProperties = Singleton<UserProperties>.Instance;
		m_localisation = Singleton<Localization>.Instance;

		viewController.OnHidden += OnHide;
	}

	public static void Open(ILevelManager levelManager, int? packId, int levelId)
	{
		Singleton<NavigationManager>.Instance.Push(viewController);
		WBGameController controller = viewController.GetComponent<WBGameController>();
		// The level manager must be set before Initialize, which reads the level from it.
		controller.m_levelManager = levelManager;
		controller.Initialize(packId, levelId);
	}

	public static void OpenPuzzleLevel(ServerPuzzleModel puzzle)
	{
        Singleton<NavigationManager>.Instance.Push(viewController);
        WBGameController controller = viewController.GetComponent<WBGameController>();

        Level level = ScriptableObject.CreateInstance<Level>();
		level.BoardString = puzzle.Board.Replace ("?", "_");
		level.SetWords (puzzle.Words);

		level.Type = Level.LevelType.UserCreated;
		// User-created levels use -1 for pack and level, so CurrentPackId and CurrentLevelId
		// return -1 for them.
		level.PackId = -1;
		level.Id = -1;
        level.UserPuzzleId = puzzle.PuzzleId;

		// The size string is width x height, so "4x5" gives Width 4 and Height 5. A missing part
		// or a non-number throws.
		string[] size = puzzle.Size.Split ('x');
		level.Width = int.Parse(size [0]);
		level.Height = int.Parse(size [1]);

		controller.InitUserCreatedLevel (level);
		viewController.ApplyTheme(Singleton<CampaignManager>.Instance.DefaultTheme());
	}

    public virtual void AddLetterToWord(string letter)
	{
		wordSelectionString += letter;
		boardStatusText.Display (wordSelectionString);
	}

	public void InitUserCreatedLevel(Level level)
	{
		m_currentLevelData = level;
		DoInit ();
	}

	public void Initialize(int? packId, int levelId)
    {
		m_currentLevelData = m_levelManager.GetLevel (packId, levelId);
		DoInit ();
    }

	private void DoInit()
	{
		// The tutorial text shows only on default levels in pack 0.
		wordToFind.enabled = IsDefaultLevel && m_currentLevelData.PackId == 0;

        InitLevel();
        DisplayBoard();
    }

	public virtual void InitLevel()
	{
		// Apply theme
		viewController.ApplyTheme(m_currentLevelData.IsChallenge() ? Singleton<CampaignManager>.Instance.CampaignTheme() : Singleton<CampaignManager>.Instance.DefaultTheme());

		// The session hint count restarts on every init, including resets and next levels.
		m_usedHintsForSession = 0;

		boardController.InitBoard(m_currentLevelData);
		answerController.Init(m_currentLevelData);

		TryScheduleHintVideoPopup();

		// User-created levels match no case, so they get no analytics, no replay of earlier hints
		// and no timer start.
		switch (m_currentLevelData.Type) 
		{
			case Level.LevelType.Challenge:
				{
					Spitfire.WordBrainMethods.LevelStarted (CurrentPackId, CurrentLevelId, m_userProperties.playerProgress.hints, m_localisation.language.value);

					// Challenge levels need m_levelManager to be a ChallengeManager, or the cast
					// throws.
					ParsedUsedHints parsedUsedHints = ((ChallengeManager)m_levelManager).GetParsedUsedHints(CurrentLevelId);
					// Hints already used are applied again to each answer word, so revealed
					// letters survive a re-init.
					for (int wi = 0; wi < answerController.WordCount; wi++) 
					{
						int numHints = parsedUsedHints.GetHintsForWordIndex(wi);
						answerController.UseHints (wi, numHints);
					}

					boardController.levelTimer.StartTimer();
				}
				break;
			case Level.LevelType.Default:
				{
					boardStatusText.ShowSolvedByStatus(m_currentLevelData);

					Spitfire.WordBrainMethods.LevelStarted (CurrentPackId, CurrentLevelId, m_userProperties.playerProgress.hints, m_localisation.language.value);

					// For default levels, used hints come from the saved player progress.
					ParsedUsedHints parsedUsedHints = m_userProperties.playerProgress.ParsedUsedHintsOnLevel(m_currentLevelData);
					for (int wi = 0; wi < answerController.WordCount; wi++) 
					{
						int numHints = parsedUsedHints.GetHintsForWordIndex(wi);
						answerController.UseHints (wi, numHints);
					}

					if (discoveredWordsController.featureEnabled)
					{
						answerController.showDiscoveredWords = true;

						var discoveredWords = discoveredWordsController.GetDiscoveredWordsForLevel(CurrentLevelId, CurrentPackId);
						foreach (var word in discoveredWords)
						{
							answerController.DisplayDiscoveredWord(word);
						}
					}
					else
					{
						answerController.showDiscoveredWords = false;
					}

					boardController.levelTimer.StartTimer();
				}
				break;
		}

		// Re-enables input that LevelCompleted disabled.
		gameViewCanvasGroup.interactable = true;
    }

	bool ShouldShowHintVideoPopup
	{
		get
		{
			return RewardedVideoConfig.GetConfig().CanUseBoardPopupHints;
		}
	}

	void TryScheduleHintVideoPopup()
	{
		if (ShouldShowHintVideoPopup)
		{
			// Cancelling first stops repeated inits from stacking popups.
			CancelInvoke(ShowVideoPopup);
			Invoke(ShowVideoPopup, RewardedVideoConfig.GetConfig().BoardPopupHintMinuteDelay);
		}
	}

	void ShowVideoPopup()
	{
		// If no rewarded video is ready, nothing is shown and nothing retries.
		if (Singleton<AdManager>.Instance.IsRewardedVideoReady())
		{
			Singleton<AdManager>.Instance.ShowRewardedVideoAlert();
		}
	}

	public bool IsUserCreatedLevel
	{
		get
		{
			return m_currentLevelData.IsUserCreated ();
		}
	}

	public bool IsChallengeLevel
	{
		get
		{
			return m_currentLevelData.IsChallenge ();
		}
	}

	public bool IsDefaultLevel
	{
		get
		{
			return m_currentLevelData.IsDefault ();
		}
	}

	public bool LevelHasCollectables
	{
		get
		{
			return m_currentLevelData.HasCollectables ();
		}
	}


    private void InitNextLevel()
    {
		// The next level is unlocked before it is loaded.
		m_levelManager.UnlockLevel(CurrentPackId, CurrentLevelId + 1);
		Initialize(CurrentPackId, CurrentLevelId + 1);
    }

    /// <summary>
    /// InitNextPack only swaps the level data to level 0 of the next pack. It does not rebuild the
    /// board, so a caller must follow it with Initialize.
    /// </summary>
    public virtual void InitNextPack()
    {
		m_levelManager.UnlockPack(CurrentPackId + 1);
		m_currentLevelData = m_levelManager.GetLevel(CurrentPackId + 1, 0);
    }

	public void DisplayBoard()
    {
        boardController.DisplayBoard();
    }

	public bool CheckWord()
    {
		if (answerController.HasWord (wordSelectionString))
        {
			discoveredWordsController.DiscoverWord(wordSelectionString, m_currentLevelData.Words.ToStringArray(), CurrentPackId, CurrentLevelId);

			// Cancelling the pending check means only the check from the latest found word runs,
			// solutionCheckDelay seconds later.
			if (m_checkBoardBroken != null)
			{
				StopCoroutine(m_checkBoardBroken);
			}

			if (HasCompletedLevel())
			{
				LevelCompleted();
			}
			else
			{
				m_checkBoardBroken = StartCoroutine(CheckIfBoardBroken());
			}

            // This also runs when the level was just completed.
            WordCompleted();
			return true;
        }
        // A miss leaves wordSelectionString unchanged.
        return false;
    }

	private IEnumerator CheckIfBoardBroken()
	{
		yield return new WaitForSeconds(solutionCheckDelay);

		// This checks the board as it stands after the delay.
		if (IsBoardBroken())
		{
			OnBoardBroken.Invoke();

			Debug.LogWarning("Board is broken");
		}
	}

	public void ClearWord()
	{
		wordSelectionString = "";
        boardStatusText.FadeOut ();
	}

	public Transform GetAnswerTileTransformForLetter(string letter)
	{
		return answerController.GetAnswerTileTransform (wordSelectionString, letter);
	}

	public bool HasCompletedLevel()
	{
		return answerController.HasCompletedLevel();
	}

	/// <summary>
	/// The argument is only logged. The result depends on the current level data.
	/// </summary>
	public bool HasCompletedGame(int currentLevelInPack)
	{
		Debug.Log("Pack - " + CurrentPackId);
		Debug.Log("Level - " + currentLevelInPack);

		return m_levelManager.IsLastLevelInLastPack(m_currentLevelData);
	}

	protected bool HasCompletedPack()
	{
		Debug.Log ("*** completed pack " + m_levelManager.IsLastLevelInPack(m_currentLevelData));
		return m_levelManager.IsLastLevelInPack(m_currentLevelData);
	}

	protected bool IsFirstTimePackCompleted()
	{
		// The QA environment always counts pack completion as first-time.
		if (Syreza.Environment.CurrentEnvironmentType == Syreza.EnvironmentType.QA)
		{
			return true;
		}

		if (IsDefaultLevel)
		{
			int currentPack = m_userProperties.playerProgress.GetCurrentPack();

			// For example, with saved progress at pack 3, finishing pack 3 returns true and
			// replaying pack 1 returns false.
			if (currentPack <= CurrentPackId)
			{
				return true;
			}
		}
		else if (IsChallengeLevel)
		{
			return true;
		}

		return false;
	}

	protected bool IsFirstTimeLevelCompleted()
	{
		switch (m_currentLevelData.Type)
		{
			case Level.LevelType.Default:
				{
                    int currentPack = m_userProperties.playerProgress.GetCurrentPack();
                    int currentLevelInPack = m_userProperties.playerProgress.GetCurrentLevelInPack();

					// Pack and level are compared separately. With progress at pack 2, level 5,
					// finishing pack 2, level 5 counts, but pack 2, level 3 does not.
					return currentPack <= CurrentPackId && currentLevelInPack <= CurrentLevelId;
				}
			case Level.LevelType.Challenge:
				{
					// A challenge level counts as first-time only when it is the manager's current
					// level.
					return CurrentLevelId == ((ChallengeManager) m_levelManager).GetCurrentLevel();
				}
			case Level.LevelType.UserCreated:
				{
					return false;
				}
		}

		return false;
	}

	protected bool IsBoardBroken()
	{
		// A completed level never counts as broken.
		if (HasCompletedLevel())
		{
			return false;
		}

		// The board is broken when the remaining tiles can no longer form the level's words.
		return !boardController.HasPossibleSolution(m_currentLevelData.Words.ToStringArray());
	}

	protected int CalculateNewBrainSize()
	{
        PlayerProgress progress = m_userProperties.playerProgress;
		// This changes and saves progress, so each call adds the reward again.
		progress.brainSize += CalculateRewardedBrainSize ();
		m_userProperties.Save ();

        return progress.brainSize;
	}

	protected int CalculateRewardedBrainSize()
	{
		// The reward is (pack + 1) × √(board length), truncated. Pack 0 with 16 letters gives 4.
		// Pack 2 with 25 letters gives 15. Pack 0 with 20 letters gives 4 (4.47 truncated).
		return (int) ((CurrentPackId + 1)*Mathf.Sqrt(m_currentLevelData.BoardString.Length)*Mathf.Floor(1));
	}

    protected IEnumerator ReInitBoardInBackgroundWithDelay(float time)
	{
		yield return new WaitForSeconds(time);
       
		// The display coroutine starts before the next level is loaded, but its own wait makes it
		// run after the code below has replaced the level data.
		StartCoroutine(ReInitDisplayBoardWithDelay(time));

		if (HasCompletedPack())
		{
			// When a pack is complete, only a default level with a later pack loads anything.
			if (IsDefaultLevel && !m_levelManager.IsLastPack(CurrentPackId))
			{
				Debug.Log("Pack already completed. Loading next level.");
				InitNextPack();
                // After InitNextPack, CurrentPackId and CurrentLevelId already point at level 0 of
                // the new pack.
                Initialize(CurrentPackId, CurrentLevelId);
			}
		}
		else
		{
			InitNextLevel();
		}
    }

	private IEnumerator ReInitDisplayBoardWithDelay(float time)
	{
		yield return new WaitForSeconds(time);

		boardController.DisplayBoard();
	}

    protected IEnumerator CloseGameView(float time)
    {
        yield return new WaitForSeconds(time);

        Singleton<NavigationManager>.Instance.Pop();
    }

	public virtual void ResetBoard()
	{
		// The timer is stopped here because InitLevel restarts it for default and challenge
		// levels.
		boardController.levelTimer.Stop();

		if (IsUserCreatedLevel) 
		{
			InitUserCreatedLevel (m_currentLevelData);
		} 
		else 
		{
			Initialize (CurrentPackId, CurrentLevelId);
		}
	}

	public void UseHint()
	{
		PlayerProgress progress = m_userProperties.playerProgress;
		// With hints above zero, one hint is spent. At zero the store opens. Below zero nothing
		// happens.
		if (progress.hints > 0) 
		{
			var wordIndex = answerController.UseHint ();
			m_usedHintsForSession++;

			// A negative index skips reporting, the hint text update and the audio.
			if (wordIndex >= 0) 
			{
				// Send to server
				if (IsDefaultLevel) 
				{
                    Spitfire.WordBrainMethods.UseHints(1, m_currentLevelData, wordIndex, m_localisation.language.value, OnUseHintsResponse);
				}
				else if (IsChallengeLevel)
				{
					((ChallengeManager) m_levelManager).ReportHintUsed(m_currentLevelData, wordIndex);
				}
				else if (IsUserCreatedLevel)
				{
					Spitfire.WordBrainMethods.UseHints(1, m_currentLevelData, wordIndex, m_localisation.language.value, OnUseHintsResponse);
				}

				hintController.UpdateHintText ();

				PlayHintUsedAudio ();
			}
		} 
		else if (progress.hints == 0) 
		{
			// Level id is packId * 100 + levelId
			int globalLevelId = (CurrentPackId*100) + CurrentLevelId;

			// For example, pack 3, level 12 gives 312.
			Debug.Log ("GLOBAL LEVEL " + globalLevelId);

			// Session ID is date time stamp
			string sessionId = System.DateTime.Now.ToString();

			// The store gets the session and position before it opens.
			StoreController.StoreSessionId = sessionId;
			StoreController.CurrentLevel = CurrentLevelId;
			StoreController.CurrentPack = CurrentPackId;

			StoreController.OpenFrom("store_level");

			Spitfire.DavinciEvents.LogEvent (DavinciEventType.GuiInteraction, "store_level", globalLevelId.ToString(), sessionId);
		}
	}

	private void OnUseHintsResponse(ServerUserStateModel state, CommerceWallet hintWallet)
	{
		Debug.Log("Use Hints response. State: " + state.ToString () + " Wallet: " + hintWallet.ToString());

		// After the server responds, hint counts are read again from saved progress and applied to
		// each word.
		ParsedUsedHints parsedUsedHints = m_userProperties.playerProgress.ParsedUsedHintsOnLevel(m_currentLevelData);
		for (int wi = 0; wi < answerController.WordCount; wi++) 
		{
			int numHints = parsedUsedHints.GetHintsForWordIndex(wi);
			answerController.UseHints (wi, numHints);
		}
	}

	private void PlayHintUsedAudio()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null && hintUsedAudio != null)
		{
			source.clip = hintUsedAudio;
			source.Play();
		}
	}

	public void RemoveLastLetter()
	{
		// The first letter is never removed here. ClearWord empties the selection.
		if (wordSelectionString.Length > 1)
		{
			wordSelectionString = wordSelectionString.Substring(0, wordSelectionString.Length - 1);
            boardStatusText.Display (wordSelectionString);
		}
	}

	protected virtual void OnHide()
	{
		// Restores the alpha that the will-hide handler can set to 0.
		boardController.RemoveExistingTiles ();
		gameViewCanvasGroup.alpha = 1;
	}

	public void LevelCompleted()
	{
		// Input stays off until InitLevel turns it back on.
		gameViewCanvasGroup.interactable = false;

		// Check if brain image needs to be animated
		if (IsUserCreatedLevel) 
		{
			StartCoroutine (StartBrainSwipeWithDelay (1.6f));

            Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "UserPuzzle", "Completed", m_currentLevelData.UserPuzzleId);
        } 
		else 
		{
            int brainSize = Singleton<UserProperties>.Instance.playerProgress.brainSize;
            // Rewards apply only on a first-time completion. Here brainSize is just the value
            // reported. The saved increase happens later in StartBrainSwipeWithDelay.
            if (IsFirstTimeLevelCompleted())
            {
				if (IsDefaultLevel)
				{
                    brainSize += CalculateRewardedBrainSize();
				}
				else if (IsChallengeLevel)
				{
					((ChallengeManager) m_levelManager).SetLevelAsComplete(CurrentLevelId);
					// Stamps are added only while the cap isn't reached.
					if (!((ChallengeManager) m_levelManager).HasReachedStampsCap())
					{
						((ChallengeManager)m_levelManager).AddStamps(m_currentLevelData.GetCollectables().TotalValue());
					}
				}
            }

			Spitfire.WordBrainMethods.LevelCompleted (CurrentPackId, CurrentLevelId, Singleton<UserProperties>.Instance.playerProgress.hints, Singleton<Localization>.Instance.language.value, m_usedHintsForSession, Mathf.RoundToInt(boardController.levelTimer.duration), brainSize);
			// The timer is reset after its duration has been reported.
			boardController.levelTimer.Reset();

			StartCoroutine (StartBrainSwipeWithDelay (1.6f));
		}

		Dictionary<string, object> customAttributes = new Dictionary<string, object>();
		customAttributes["Level"] = CurrentLevelId;
		customAttributes["IsFirstTime"] = IsFirstTimeLevelCompleted();
		Answers.LogLevelEnd("Pack "+CurrentPackId, customAttributes: customAttributes);
	}

    private IEnumerator StartBrainSwipeWithDelay(float time)
    {
        yield return new WaitForSeconds(time);

        int currentBrainSize = Singleton<UserProperties>.Instance.playerProgress.brainSize;
        int newBrainSize = currentBrainSize;
        // The brain reward is saved only for first-time default levels, 1.6 s after completion.
        if (IsDefaultLevel && IsFirstTimeLevelCompleted())
        {
            newBrainSize = CalculateNewBrainSize();
        }

		// These are static events, subscribed on each completion and removed in OnViewHidden.
		LevelCompleteController.OnViewWillHide += LevelCompleteController_OnViewWillHide;
        LevelCompleteController.OnViewHidden += LevelCompleteController_OnViewHidden;

		if (IsUserCreatedLevel || IsChallengeLevel) 
		{
			// User-created and challenge levels open the completion screen without the brain-size
			// values.
			LevelCompleteController.Open (IsChallengeLevel);
		} 
		else 
		{
            LevelCompleteController.Open(currentBrainSize, newBrainSize, m_currentLevelData.Height, IsChallengeLevel);
        }
    }

	private void LevelCompleteController_OnViewWillHide()
	{
        if (IsUserCreatedLevel)
        {
            return;
        }

		// Only default and challenge completions are published, because user-created levels
		// returned above.
		MessageBroker.Default.Publish(new LevelCompletedMessage(m_currentLevelData));

		m_completedPack = HasCompletedPack();
        m_firstTimePackCompleted = IsFirstTimePackCompleted();

        // If the pack isn't finished, or isn't finished for the first time, the next level loads
        // behind the completion screen. Otherwise the game view is hidden for the pack or
        // challenge screens.
        if (!m_completedPack || !m_firstTimePackCompleted)
        {
            StartCoroutine(ReInitBoardInBackgroundWithDelay(0f));
        }
        else
		{
			gameViewCanvasGroup.alpha = 0;
        }
    }

    private void LevelCompleteController_OnViewHidden()
    {
        // Unsubscribing first means each completion runs these handlers once.
        LevelCompleteController.OnViewWillHide -= LevelCompleteController_OnViewWillHide;
        LevelCompleteController.OnViewHidden -= LevelCompleteController_OnViewHidden;

        if (IsUserCreatedLevel)
        {
            StartCoroutine(CloseGameView(0f));
            return;
        }

        // These flags come from the will-hide handler.
        if (m_completedPack && m_firstTimePackCompleted)
        {
			if (IsDefaultLevel)
			{
				if (HasCompletedGame(CurrentLevelId))
				{
					StartCoroutine(ShowGameCompletedView());
				}
				else
				{
					StartCoroutine(ShowPackCompleted());
				}
			}
			else if (IsChallengeLevel)
			{
				// Log analytic
				Spitfire.DavinciEvents.LogEvent (DavinciEventType.GuiInteraction, CampaignManager.CAMPAIGN_KEY, "DailyChallengeCompleted", Singleton<Localization>.Instance.language.value);

				// Display alert
				Singleton<CampaignManager> .Instance.ShowDailyChallengeCompletedAlert(
					onConfirm: () => 
					{
						StartCoroutine (BackToMainView ());
					},
					onCancel: () =>
					{
                        StartCoroutine (BackToMainView ());
					}
				);
			}
		}

        // Replaying the last level of the last pack returns to the root view.
        if (m_completedPack && !m_firstTimePackCompleted && HasCompletedGame(CurrentLevelId))
        {
            StartCoroutine(BackToMainView());
        }
    }

    private IEnumerator ShowGameCompletedView()
    {
        // The wait lets the current frame finish before the view opens.
        yield return new WaitForEndOfFrame();

        GameCompletedView.Open();
    }

	private IEnumerator BackToMainView()
	{
		yield return new WaitForSeconds(0.2f);
        Singleton<NavigationManager>.Instance.PopToRoot();
	}

    protected IEnumerator ShowPackCompleted()
    {
        yield return new WaitForEndOfFrame();

        PackCompletedController.Open(CurrentPackId);
    }

    protected void WordCompleted ()
    {
		// This fires when one word is left to find, or when the level has only one word.
		if (answerController.WordCount == 1 || answerController.WordsToComplete == 1)
		{
			// The interstitial loads only while the board can still be solved.
			if (!IsBoardBroken())   // adManager not loading full screen ad if  board is broken
			{
				Singleton<AdManager>.Instance.LoadInterstitial(m_currentLevelData.Height);
			}
		}
	}
}
