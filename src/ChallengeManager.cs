/*
 * Runs the daily challenge: it keeps a cache of challenge data keyed by language and day of year,
 * loads it from encrypted file storage at startup, and downloads today's boards when the cache
 * lacks them. A reload check runs on each Settings message, on regaining app focus and on a
 * language change. Each check either fires the completion event at once or downloads, stores,
 * saves and then fires it. As the level manager it builds one pack of Level objects from the
 * current challenge, scattering hidden stamp collectables at random cells. It also records hints
 * and completed boards, saving after each change. StartLoad must run before any other member,
 * since it creates the persistence and the cache.
 */
using DavinciConnector;
using Fenlera;
using MiniJSON;
using UniRx;
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class ChallengeManager : Singleton<ChallengeManager>, ILevelManager, ILoadableSystem {
  public event Action OnChallengeDataLoadStarted;
  /// <summary>
  /// Backing delegate for the custom OnChallengeDataLoadCompleted accessors below; the Trigger
  /// method invokes it directly.
  /// </summary>
  private event Action m_onChallengeDataLoadCompleted;

  private IPersistence m_persistence;
  private ChallengeDataCache m_challengeDataCache;

  private bool m_loaded = false;

  private static readonly byte[] SharedKey = Encryption.StringToByteArray("0000000000000000000000000000000000000000000000000000000000000000");

  private static readonly string ChallengeDataKey = "daily_boards";
  private static readonly string ChallengeConfigKey = "Challenge";

  /// <summary>
  /// Added to the challenge day to form the level's PackId, e.g. day 45 gives pack 1045.
  /// </summary>
  private static readonly int PackIdOffset = 1000;

  private void Awake() {
    Singleton<SystemLoader>.Instance.RegisterLoadable(this, "ChallengeManager");
  }

  public bool IsLoaded() {
    return m_loaded;
  }

  public void StartLoad() {
    // Data lives under persistentDataPath/Challenge/; this must exist before LoadLocalData reads
    // through it.
    m_persistence = new FilePersistence(Application.persistentDataPath + "/" + ChallengeConfigKey + "/", SharedKey);

    LoadLocalData();
    Singleton<Localization>.Instance.LocalizationChanged += OnLocalizationChanged;
    // Each Settings message received re-runs the cache-or-download check while the challenge is
    // enabled.
    MessageBroker.Default.Receive<Settings>().Subscribe(settings => {
      if(IsChallengeEnabled) {
        LoadLocalDataOrDownload();
      }
    });
    // Set only after setup, so OnApplicationFocus ignores focus events that arrive before
    // StartLoad.
    m_loaded = true;    
  }

  public ILoadableSystem[] GetDependencies() {
    return new ILoadableSystem[] { Localization.Instance };
  }

  private void OnApplicationFocus(bool focusStatus) {
    // Only gaining focus triggers a check; losing focus (false) does nothing.
    if(focusStatus && m_loaded && Spitfire.UserMethods.IsLoggedIn && IsChallengeEnabled) {
      LoadLocalDataOrDownload();
    }
  }

  private void OnLocalizationChanged(Language newLang) {
    if(Spitfire.UserMethods.IsLoggedIn && IsChallengeEnabled) {
      LoadLocalDataOrDownload();
    }
  }

  /// <summary>
  /// With today's data cached, listeners are told at once and no request is made.
  /// </summary>
  private void LoadLocalDataOrDownload() {
    if (HasLocalData()) {
      TriggerOnChallengeLoadCompleted();
    } else {
      DownloadLevels();
    }
  }

  public bool HasLocalData() {
    // Keyed by current language and the local clock's DayOfYear (1–366), so a new local day or a
    // language switch makes this false.
    return m_challengeDataCache != null && m_challengeDataCache.HasChallenge(Localization.Instance.language.value, DateTime.Now.DayOfYear);
  }

  private void LoadLocalData() {
    // Falls back to an empty cache when nothing has been stored yet.
    m_challengeDataCache = m_persistence.Get(ChallengeDataKey, new ChallengeDataCache());
  }

  private void SaveData() {
    m_persistence.Put(ChallengeDataKey, m_challengeDataCache);
  }

  private void DownloadLevels() {
    // Started fires before the request, but completed fires only for a non-null response, so a
    // null response leaves started without a matching completed.
    TriggerOnChallengeLoadStarted();

    Spitfire.WordBrainMethods.GetDailyBoards(Localization.Instance.language.value, (response) => {
      if (response != null) {
        // The cache is updated and saved before notifying, so handlers calling GetLevel or
        // GetLevelCount see today's boards.
        m_challengeDataCache.AddChallenge(new ChallengeData(response));

        SaveData();

        TriggerOnChallengeLoadCompleted();
      }
    });
  }

  /// <summary>
  /// Adding a handler calls it straight away when today's data is already cached, so late
  /// subscribers don't wait for a download that never starts.
  /// </summary>
  public event Action OnChallengeDataLoadCompleted {
    add {
      m_onChallengeDataLoadCompleted += value;

      // The handler also stays subscribed, so it runs again on every later completion.
      if (HasLocalData() && IsChallengeEnabled) {
        value();
      }
    }

    remove {
      m_onChallengeDataLoadCompleted -= value;
    }
  }

  private void TriggerOnChallengeLoadCompleted() {
    if (m_onChallengeDataLoadCompleted != null) {
      m_onChallengeDataLoadCompleted();
    }
  }

  private void TriggerOnChallengeLoadStarted() {
    if (OnChallengeDataLoadStarted != null) {
      OnChallengeDataLoadStarted();
    }
  }

  /// <summary>
  /// Read fresh from client properties on each access, with a default ChallengeConfig when the
  /// property is absent.
  /// </summary>
  public bool IsChallengeEnabled {
    get { 
      return GetConfig().IsEnabled;
    }
  }

  private ChallengeConfig GetConfig() {
    return Spitfire.Common.GetClientProperty<ChallengeConfig>(ChallengeConfigKey, new ChallengeConfig());
  }
  
  public int? GetRank(int collectableCount) {
    int totalCollectables = GetTotalCollectables();
    
    // Rank is the collected fraction in tenths, floored: 7 of 20 gives 0.35 and rank 3, 20 of 20
    // gives 10, and 1 of 20 gives 0.05 and rank 0, while exactly 0 collected gives null.
    float percentage = (float)collectableCount/totalCollectables;

    if(percentage == 0) {
      return null;
    }

    return Mathf.FloorToInt(percentage*10);
  }

  private int GetTotalCollectables() {
    return GetConfig().TotalCollectables;
  }

  public bool HasChallenge() {
    return IsChallengeEnabled && HasLocalData();
  }

  public DateTime GetCollectionDate() {
    return GetConfig().CollectionDate;
  }

  public int GetShareReward() {
    return GetConfig().ShareReward;
  }

  public float GetCollectableToHintModifier() {
    var modifier = GetConfig().CollectableToHintModifier;

    // A zero from config is treated as unset and replaced with 0.5.
    if(modifier == 0) {
      modifier = 0.5f;
    }
        
    return modifier;
  }

  public int GetCurrentLevel() {
    ChallengeData data = m_challengeDataCache.GetCurrentChallenge();
    // Uses the last completed board, not the first incomplete one: [true, true, false] gives 2,
    // [true, false, true] gives 3, and none completed gives -1 + 1 = 0.
    return data.completedBoards.FindLastIndex(completed => completed) + 1;
  }

  public int GetDayOfYear() {
    return m_challengeDataCache.GetCurrentChallenge().day;
  }

  public ParsedUsedHints GetParsedUsedHints(int levelId) {
    ChallengeData data = m_challengeDataCache.GetCurrentChallenge();
    return new ParsedUsedHints(data.usedHints[levelId].usedHints);
  }

  public int HintsUsedOnLevel(Level level) {
    ChallengeData data = m_challengeDataCache.GetCurrentChallenge();
    return data.usedHints[level.Id].count;
  }

  public bool HasCompletedCurrentChallenge() {
    ChallengeData data = m_challengeDataCache.GetCurrentChallenge();
    // A null completedBoards list counts as completed.
    bool hasIncomplete = data.completedBoards != null && data.completedBoards.Contains(false);

    return !hasIncomplete;
  }

  public void ReportHintUsed(Level level, int wordIndex) {
    ChallengeData data = m_challengeDataCache.GetCurrentChallenge();

    UsedHint usedHint = data.usedHints[level.Id];
    ParsedUsedHints parsedUsedHints = new ParsedUsedHints(usedHint.usedHints);    
    parsedUsedHints.SetHintsForWordIndex(wordIndex, parsedUsedHints.GetHintsForWordIndex(wordIndex) + 1);

    ++usedHint.count;
    usedHint.usedHints = parsedUsedHints.ToString();
    
    // Saved locally before the server call; the server reply is only logged.
    SaveData();

    Spitfire.WordBrainMethods.UseHints(1, level, wordIndex, data.language, OnUseHintsResponse);
  }

  private void OnUseHintsResponse(ServerUserStateModel state, CommerceWallet hintWallet) {
    Debug.Log($"Use Hints response. State: {state} Wallet: {hintWallet}");
  }

  public TimeSpan GetTimeUntilNextChallenge() {
    // Counts down to local midnight, when DayOfYear changes and HasLocalData stops matching.
    var nextMidnight = DateTime.Today.AddDays(1);

    return nextMidnight - DateTime.Now;
  }

  public void SetLevelAsComplete(int levelId) {
    var data = m_challengeDataCache.GetCurrentChallenge();
    // levelId indexes completedBoards directly, so it must lie within that list.
    data.completedBoards[levelId] = true;

    SaveData();
  }

  public bool HasStampsForChallenge() {
    return m_challengeDataCache.GetCurrentChallenge().HasStampsForChallenge();
  }

  public bool HasReachedStampsCap() {
    return CurrentStamps() >= StampsCap();
  }

  public int StampsCap() {
    return GetConfig().TotalCollectables;
  }

  public int CurrentStamps() {
    return Singleton<UserProperties>.Instance.playerProgress.stamps;
  }

  public void AddStamps(int stampsToAdd) {
    var total = CurrentStamps() + stampsToAdd;
    // Clamped at the cap: with cap 20, 18 + 5 stores 20.
    Singleton<UserProperties>.Instance.playerProgress.stamps = Mathf.Min(StampsCap(), total);
    Singleton<UserProperties>.Instance.Save();
  }

  public void ResetStamps() {
    Singleton<UserProperties>.Instance.playerProgress.stamps = 0;
    Singleton<UserProperties>.Instance.Save();
  }

  /********
   ILevelManager
   ********/

  public int GetPackCount() {
    return 1;
  }

  public Level GetLevel(int? packId, int levelId) {
    var data = m_challengeDataCache.GetCurrentChallenge();
    // levelId indexes the boards list, so it must be within 0..Count-1.
    var board = data.boards[levelId];

    Level level = ScriptableObject.CreateInstance<Level>();
    level.BoardString = board.Board;
    level.PackId = data.day + PackIdOffset;
    level.Id = levelId;
    level.Type = Level.LevelType.Challenge;
    level.SolvedCount = 0;

    // The board string is read as a square grid: length 16 gives 4×4.
    level.Width = level.Height = (int)Mathf.Sqrt(board.Board.Length);
    level.SetWords(board.Words);
    level.HasBeenPreviouslyCompleted = data.completedBoards[levelId];

    // Collectables are placed only on boards not yet completed, and only when the challenge has
    // stamps.
    if (data.HasStampsForChallenge() && !level.HasBeenPreviouslyCompleted) {

      int hiddenCount = data.GetStampsForLevel(levelId);

      if (hiddenCount > 0) {
        List<Collectable> hiddenCollectables = new List<Collectable>();

        for (var i = 0; i < hiddenCount; ++i) {

          int xPos;
          int yPos;

          Collectable collectable = new Collectable();
          collectable.m_value = 1;

          // Rejection sampling until an unused cell is found, so hiddenCount must not exceed Width
          // × Height or no free cell remains.
          do {
            // The integer Random.Range excludes its upper bound, giving columns 0..Width-1 and
            // rows 0..Height-1.
            xPos = UnityEngine.Random.Range(0, level.Width);
            yPos = UnityEngine.Random.Range(0, level.Height);
          } while (hiddenCollectables.Any(x => x.m_xPos == xPos && x.m_yPos == yPos));

          collectable.m_xPos = xPos;
          collectable.m_yPos = yPos;

          hiddenCollectables.Add(collectable);
        }

        level.SetHiddenCollectables(hiddenCollectables);
      }      
    }
    return level;
  }

  public int GetLevelCount(int? packId) {
    var data = m_challengeDataCache.GetCurrentChallenge();
    // A null current challenge yields 0 and an error log instead of an exception.
    var count = data != null ? data.boards.Count : 0;

    if (count == 0) {
      Debug.LogError("Challenge Data EMPTY");
    }

    return count;
  }

  public Pack GetPack(int? packId) {
    return null;
  }

  public void UnlockLevel(int? packId, int levelId) {    
    // Unlocking level n marks board n-1 complete, e.g. unlocking level 3 sets completedBoards[2].
    SetLevelAsComplete(levelId - 1);
  }

  public void UnlockPack(int? packId) {    
  }

  public bool IsLastLevelInPack(Level level) {
    var data = m_challengeDataCache.GetCurrentChallenge();
    // Ids are zero-based, so the last board has id Count-1.
    return level.Id == data.boards.Count - 1;
  }

  public bool IsLastLevelInLastPack(Level level) {
    return true;
  }

  public bool IsLastPack(int packId) {  
    return true; 
  }
}
