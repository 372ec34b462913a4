/*
 * Owns the level set for the current language and answers queries about packs, levels and the
 * player's progress through them. It registers with the system loader on Awake. StartLoad caches
 * the user and localization singletons, loads the set, and subscribes so each language change
 * reloads it. A set comes from a scene object with the set's name, or its scene is loaded
 * additively and the set is read once loading ends, so currentLevelSet stays unset until then. The
 * unlock methods advance saved progress, re-fetch solved counts and raise LevelSetUpdated.
 */
using Fenlera;
using SimpleJSON;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UniRx;

public class LevelManager : Fenlera.Singleton<LevelManager>, ILevelManager, Fenlera.ILoadableSystem
{

    /// <summary>
    /// An English Android player who has this PlayerPrefs key gets the named set instead of the
    /// default. A value equal to REGULAR_LEVEL_SET falls back to the default set.
    /// </summary>
    public const string LEVEL_SET_TEST_KEY = "LevelSetTest";
    public const string TEST_LEVEL_SET = "levels_en_20160913";
	public const string REGULAR_LEVEL_SET = "levels_en";
    public const string VERSION = "3";
    public delegate void NewPackUnlocked(Pack pack);
    public event NewPackUnlocked LevelSetUpdated;

    LevelSet currentLevelSet;
    UserProperties userProperties;
    Localization localization;
    bool m_loaded;

    public void Awake()
    {
        Fenlera.Singleton<Fenlera.SystemLoader>.Instance.RegisterLoadable(this, "LevelManager");
    }

    void Init()
    {
        SetLanguage(localization.language);
        localization.LocalizationChanged += (newLanguage) =>
        {
            SetLanguage(newLanguage);
        };
    }

    void LevelSetGroupUpdated(int levelSetGroup)
    {
        this.SetLanguage(this.localization.language);
    }

    void LoadLevelSet(Language language)
    {
        // Here the scene name and the object name are both the test set name, whereas the default
        // path uses the language code as the scene and Levels_ plus that code as the object.
        if (PlayerPrefs.HasKey(LEVEL_SET_TEST_KEY) && language == Language.ENGLISH && AppUtils.Platform == RuntimePlatform.Android) {
            string testSetName = PlayerPrefs.GetString(LEVEL_SET_TEST_KEY);
			if (testSetName == REGULAR_LEVEL_SET) {
				this.LoadDefaultLevelSet (language);
			}
			else {
            	this.LoadLevelSetWithName (testSetName, testSetName);
			}
            Debug.Log("[LevelManager] Loading saved level set");
        }
        else {
            this.LoadDefaultLevelSet(language);
        }
    }
    
    public void SetLanguage(Language language)
    {
        LoadLevelSet(language);
    }

    /// <summary>
    /// Fetches solved counts asynchronously and writes them into the pack's levels. Only the first
    /// min(level count, returned count) levels change, so 20 levels with 15 counts leave the last
    /// five as they were. If the pack is null, nothing is fetched and the callback never runs.
    /// </summary>
    public void UpdateSolvedCountForPack(int packNumber, Action callback = null)
    {
        Pack pack = this.GetPack(packNumber);
        if (pack != null)
        {
            int numLevels = pack.GetLevelCount();
            String language = localization.language.value;
            Spitfire.WordBrainMethods.GetSolvedCountsForPack(packNumber, numLevels, language, (int[] solvedCounts) => {
                int count = Mathf.Min(numLevels, solvedCounts.Length);
                for (int i = 0; i < count; i++) {
                    pack.Levels[i].SolvedCount = solvedCounts[i];
                }
                if (callback != null) {
                    callback();
                }
            });
        }
    }

    /// <summary>
    /// Returns the cached count at once. When a callback is given, it also refreshes the whole pack
    /// and calls back with the value re-read afterwards, so the caller gets a possibly stale number
    /// now and the refreshed one later.
    /// </summary>
    public int GetSolvedBy(int packId, int levelId, Action<int> callback = null)
    {
        Level level = GetPack(packId).Levels[levelId];
        int solvedCount = level.SolvedCount;
        
        if (callback != null) 
        {
            UpdateSolvedCountForPack(packId, delegate ()
            {
                callback(GetSolvedBy(packId, levelId));
            });
        }
        return solvedCount;
    }

    public int GetSolvedByForLastPackLastLevel()
    {
        return this.LastPack().GetLastLevel().SolvedCount;
    }

    public Pack GetPack(int? packId)
    {
        return currentLevelSet.Packs[packId.Value];
    }

    public int GetPackCount()
    {
        return currentLevelSet.PackCount;
    }

    public int GetLevelCount(int? packId)
    {
        Pack pack = packId == null ? null : this.GetPack(packId.Value);
        int levelCount = 0;
        if (pack != null)
        {
            levelCount = pack.GetLevelCount();
        }
        return levelCount;
    }

    public Pack CurrentPack()
    {
        return GetPack(userProperties.playerProgress.GetCurrentPack());
    }

    public int GetTotalLevelCount()
    {
        int totalLevelCount = 0;
        int packCount = GetPackCount();

        for(int i=0; i < packCount; i++)
        {
            totalLevelCount += GetPack(i).GetLevelCount();
        }

        return totalLevelCount;
    }

    /// <summary>
    /// Stamps the runtime Id and PackId onto the shared Level asset before returning it.
    /// IsLastLevelInPack relies on PackId having been set this way.
    /// </summary>
    public Level GetLevel(int? packId, int levelIndex)
    {
        Pack pack = GetPack(packId.Value);
        if (pack != null)
        {
            Level level = pack.Levels[levelIndex];
            level.Id = levelIndex;
            level.PackId = packId.Value;
            return level;
        }
        return null;
    }

    /// <summary>
    /// Compares by reference, so the level must be the same asset object that the pack holds.
    /// </summary>
    public bool IsLastLevelInPack(Level level)
    {
        Pack pack = GetPack(level.PackId);
        if (pack != null)
        {
            return pack.Levels.Last() == level;
        }
        return false;
    }

    public bool IsLastPack(int packId)
    {
        return packId == (GetPackCount() - 1);
    }

    public bool IsLastLevelInLastPack(Level level)
    {
        return LastPack().Levels.Last() == level;
    }

    public Pack LastPack()
    {
        return currentLevelSet.Packs.Last();
    }

    /// <summary>
    /// Moves progress to the start of packId when that pack is ahead of the current one; a pack at
    /// or behind the current one only re-raises the event, without saving. With current pack 1 and
    /// a request for 3, progress becomes pack 3, level 0, the first-pack flag is set, progress is
    /// saved, pack 3's counts are fetched and the event fires. Nothing runs if either the saved
    /// pack or the requested pack is out of range.
    /// </summary>
    public void UnlockPack(int? packId)
    {
        int progressPack = userProperties.playerProgress.GetCurrentPack();

        if (packId != null && progressPack < GetPackCount() && packId.Value < GetPackCount())
        {
            if (progressPack >= packId.Value)
            {
                InvokeLevelSetUpdated(packId.Value);
                return;
            }

            userProperties.playerProgress.SetCurrentPack(Mathf.Max(packId.Value, progressPack));
            userProperties.playerProgress.SetCurrentLevelInPack(0);

            if (userProperties.playerProgress.GetCurrentPack() > 0) 
            {
                userProperties.playerProgress.firstPackCompleted = true;
            }

            userProperties.Save();
            this.UpdateSolvedCountForPack(userProperties.playerProgress.GetCurrentPack());
            InvokeLevelSetUpdated(packId.Value);
        }
    }

    private void InvokeLevelSetUpdated(int packId)
    {
        if (LevelSetUpdated != null)
        {
            Pack pack = GetPack(packId);
            if (pack != null)
            {
                LevelSetUpdated(pack);
            }
        }
    }

    /// <summary>
    /// Raises the saved level only within the player's current pack, and only forward. When levelId
    /// is at or past the saved level, the local solved count of level levelId - 1 is bumped; for
    /// example, saved level 4 with levelId 5 saves 5 and increments level 4.
    /// </summary>
    public void UnlockLevel(int? packId, int levelId)
    {
        int progressLevel = userProperties.playerProgress.GetCurrentLevelInPack();
        int progressPack = userProperties.playerProgress.GetCurrentPack();

        bool isCurrentLevelInProgressPack = (packId.Value == progressPack);

        if (isCurrentLevelInProgressPack && levelId > progressLevel)
        {
            userProperties.playerProgress.SetCurrentLevelInPack(levelId);
            userProperties.Save();
        }
            
        if (isCurrentLevelInProgressPack && levelId >= progressLevel)
        {
            Pack pack = GetPack(packId.Value);
            if (pack != null && pack.Levels != null)
            {
                pack.Levels[levelId - 1].SolvedCount++;
            }
        }
    }

    /// <summary>
    /// Counts the levels in every pack before the current one and adds the level index, so packs of
    /// 10 and 12 with current pack 2, level 3 give 25. If the saved pack lies past the last pack,
    /// the total of all levels is returned.
    /// </summary>
    public int GetGlobalLevelNumber()
    {
        int progressLevel = userProperties.playerProgress.GetCurrentLevelInPack();
        int progressPack = userProperties.playerProgress.GetCurrentPack();
        int globalLevelNumber = 0;
        for (int i = 0; i < GetPackCount(); i++)
        {
            Pack pack = currentLevelSet.Packs[i];
            if (i == progressPack)
            {
                return globalLevelNumber + progressLevel;
            }
            else
            {
                globalLevelNumber += pack.GetLevelCount();
            }
        }
        return globalLevelNumber;
    }

    private void LoadDefaultLevelSet(Language lang)
    {
        string langCode = lang.value;
        this.LoadLevelSetWithName (langCode, "Levels_" + langCode);
    }

    /// <summary>
    /// If the object already exists in a loaded scene it is used at once. Otherwise the set is read
    /// inside the subscription, which fires when the additive load completes because the observable
    /// emits only the final operation.
    /// </summary>
    private void LoadLevelSetWithName(string sceneName, string levelSetName)
    {
        GameObject levelSetGo = GameObject.Find(levelSetName);
        
        if (levelSetGo != null)
        {
            currentLevelSet = levelSetGo.GetComponent<LevelSetHolder>().LevelSet;
        }
        else
        {
            IObservable<AsyncOperation> levelSetLoader = GetSceneLoaderObservable(sceneName);
            IDisposable subscription = levelSetLoader.Subscribe(loadOperation => {
                currentLevelSet = GameObject.Find(levelSetName).GetComponent<LevelSetHolder>().LevelSet;
            });

            levelSetLoader.DoOnCompleted(() =>
            {
                subscription.Dispose();
            });
        }
    }

    private IObservable<AsyncOperation> GetSceneLoaderObservable(string sceneName)
    {
        return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive).AsObservable().Last();
    }

    public bool IsLoaded()
    {
        return m_loaded;
    }

    public void StartLoad()
    {
        userProperties = Fenlera.Singleton<UserProperties>.Instance;
        localization = Fenlera.Singleton<Localization>.Instance;
        Init();
        m_loaded = true;
    }

    public Fenlera.ILoadableSystem[] GetDependencies()
    {
        return new ILoadableSystem[]{
            Fenlera.Singleton<Spitfire>.Instance,
            Fenlera.Singleton<Localization>.Instance,
            Fenlera.Singleton<UserProperties>.Instance};
    }
}
