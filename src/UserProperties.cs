/*
 * Holds the player's saved state: per-language pack and level progress, the hint balance,
 * per-level hint usage and settings, plus flags kept in PlayerPrefs. UserProperties registers with
 * SystemLoader on Awake. StartLoad picks an in-memory store on WebGL and a file store under
 * persistentDataPath elsewhere, then loads settings and progress; on Android it first merges a
 * legacy JSON save into the new store, then sets a PlayerPrefs flag after a successful save so the
 * merge is not repeated. Progress and hint lookups key on the current localization language, so
 * the same calls reach different entries after a language change.
 */
using Syreza;
using com.adjust.sdk;
using DavinciConnector;
using UnityEngine;
using Fenlera;
using System.IO;
using SimpleJSON;
using System.Collections.Generic;
using System;
using System.Linq;
using Fabric.Answers;


/// <summary>
/// Weekly challenge position for one language; the parameterless constructor leaves week and level
/// at zero.
/// </summary>
[System.Serializable]
public class WeeklyUserProgress {
    public string language;
    public int week;
    public int currentLevelInWeek;

    public WeeklyUserProgress()
    {
    }

    public WeeklyUserProgress(string language)
    {
        this.language = language;
    }

    public WeeklyUserProgress(string language, int week, int level)
    {
        this.language = language;
        this.week = week;
        this.currentLevelInWeek = level;
    }
}

/// <summary>
/// The methods below add a list entry only when none matches, so lists they build hold one Progress
/// per language and one UsedHint per language, pack and level.
/// </summary>
[System.Serializable]
public class PlayerProgress
{
    public int stamps;
    public int brainSize;
    public bool tutorialShown;
    public bool resetHelpShown;
    public bool firstPackCompleted;
    public bool notifiedNewWeeklyChallenge;

    [SerializeField]
    public List<Progress> progress;
    /// <summary>
    /// A new player starts with 10 hints; the JSON constructor overwrites this.
    /// </summary>
    public int hints = 10;
    public int hintShareRemaining = 3;

    [SerializeField]
    public List<UsedHint> usedHints = new List<UsedHint>();

    public PlayerProgress()
    {
        this.progress = new List<Progress>();
    }

    /// <summary>
    /// Builds progress from the old JSON save format; only hints, brainSize, hintShareRemaining,
    /// tutorialShown and the progress and usedHints lists are read, so the other flags stay at their defaults.
    /// </summary>
    public PlayerProgress(JSONNode node)
        : this()
    {
        this.hints = node["hints"].AsInt;
        this.brainSize = node["brainSize"].AsInt;
        this.hintShareRemaining = node["hintShareRemaining"].AsInt;
        this.tutorialShown = node["tutorialShown"].AsBool;

        this.progress = new List<Progress>();
        // Legacy entries store their position under the keys "pack" and "level".
        foreach (JSONNode progressNode in node["progress"].AsArray)
        {
            Progress p = new Progress((string)progressNode["language"]);
            p.currentLevelInPack = progressNode["level"].AsInt;
            p.currentPack = progressNode["pack"].AsInt;
            this.progress.Add(p);
        }

        this.usedHints = new List<UsedHint>();
        foreach (JSONNode usedHintNode in node["usedHints"].AsArray) {
            UsedHint usedHint;

            // A non-empty hints value selects the per-word string form; otherwise only the older
            // total count is kept.
            if (usedHintNode["hints"].ToString().Length > 0) {
                usedHint = new UsedHint((string)usedHintNode["language"], usedHintNode["pack"].AsInt, usedHintNode["level"].AsInt, (string)usedHintNode["hints"]);
            } else {
                usedHint = new UsedHint((string)usedHintNode["language"], usedHintNode["pack"].AsInt, usedHintNode["level"].AsInt, usedHintNode["count"].AsInt);
            }

            this.usedHints.Add(usedHint);
        }
    }

    public override string ToString()
    {
        // The progress and usedHints lists are left out of this text.
        return "hints: " + hints.ToString() +
            " stamps: " + stamps.ToString() +
            " brainSize: " + brainSize.ToString() + 
            " hintShareRemaining: " + hintShareRemaining.ToString() +
            " tutorialShown: " + tutorialShown.ToString() +
            " resetHelpShown: " + resetHelpShown.ToString() +
            " firstPackCompleted: " + firstPackCompleted.ToString() +
            " notifiedNewWeeklyChallenge: " + notifiedNewWeeklyChallenge.ToString();
    }

    /// <summary>
    /// Reads through GetProgressForCurrentLanguage, so an unseen language gets a new entry added
    /// and the result is 0.
    /// </summary>
    public int GetCurrentPack()
    {
        Progress p = GetProgressForCurrentLanguage();
        return p.currentPack;
    }

    /// <summary>
    /// The setters write into the list entry itself, creating it for an unseen language.
    /// </summary>
    public void SetCurrentPack(int value)
    {
        Debug.Log("Setting currentPack - " + value);
        Progress p = GetProgressForCurrentLanguage();
        p.currentPack = value;
    }

    public int GetCurrentLevelInPack()
    {
        Progress p = GetProgressForCurrentLanguage();
        return p.currentLevelInPack;
    }

    public void SetCurrentLevelInPack(int value)
    {
        Debug.Log("Setting currentLevel - " + value);
        Progress p = GetProgressForCurrentLanguage();
        p.currentLevelInPack = value;
    }

    /// <summary>
    /// Only raises brainSize: 5 followed by 3 keeps 5.
    /// </summary>
    public void SoftUpdateBrainSize(int brainSize)
    {
        if (brainSize > this.brainSize)
        {
            this.brainSize = brainSize;
        }
    }

    /// <summary>
    /// Merges one language's progress and keeps whichever position is further: a higher pack wins,
    /// or the same pack with a higher level. With old pack 2 level 7, new pack 3 level 0 replaces
    /// it, while new pack 2 level 5 is dropped. An unknown language is added as it is.
    /// </summary>
    public void SoftUpdateProgress(Progress newP)
    {
        Progress oldP = null;
        // The loop does not stop at a match, so with duplicate languages the last match is the one
        // compared and replaced.
        foreach (Progress p in progress)
        {
            if (p.language == newP.language)
            {
                oldP = p;
            }
        }

        if (oldP == null)
        {
            progress.Add(newP);
        }
        else
        {
            if ((newP.currentPack > oldP.currentPack) 
                || (newP.currentPack == oldP.currentPack && newP.currentLevelInPack > oldP.currentLevelInPack))
            {
                // The replacement goes to the end of the list, so entry order changes.
                progress.Remove(oldP);
                progress.Add(newP);

                // firstPackCompleted is set only when an entry is replaced, not when a new
                // language is added.
                if (newP.currentPack > 0)
                {
                    firstPackCompleted = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns the list's own entry, so writes by callers change saved progress. A missing entry is
    /// created and appended. Here the first match wins, while SoftUpdateProgress acts on the last
    /// one.
    /// </summary>
    private Progress GetProgressForCurrentLanguage()
    {
        string lang = Localization.Instance.language.value;

        foreach (Progress p in progress)
        {
            if (p.language == lang)
            {
                return p;
            }
        }
        Progress newProgress = new Progress(lang);
        progress.Add(newProgress);
        return newProgress;
    }

    /// <summary>
    /// Percentage of all levels reached: global level 50 of 200 gives 25. Float division makes a
    /// zero level count give infinity, or NaN when both are zero.
    /// </summary>
    public float GetTotalProgress()
    {
        int totalLevelCount = LevelManager.Instance.GetTotalLevelCount();
        int globalLevelNumber = LevelManager.Instance.GetGlobalLevelNumber();
        return ((float)globalLevelNumber / totalLevelCount) * 100;
    }

    /// <summary>
    /// An unknown language, pack and level stores the incoming object itself. A match keeps the old
    /// object: the two per-word strings are merged by ParsedUsedHints, and count is set to the
    /// merged total.
    /// </summary>
    public void SoftUpdateUsedHints(UsedHint newUsedHint)
    {
       UsedHint oldUsedHint = null;
       foreach (UsedHint existingUsedHint in this.usedHints)
       {
           if (existingUsedHint.language == newUsedHint.language &&
               existingUsedHint.pack == newUsedHint.pack &&
               existingUsedHint.level == newUsedHint.level)
           {
               oldUsedHint = existingUsedHint;
           }
       }

        if (oldUsedHint == null) 
        { 
            this.usedHints.Add(newUsedHint); 
        }
        else
        {
            ParsedUsedHints newParsedUsedHints = new ParsedUsedHints(oldUsedHint.usedHints).Merge(new ParsedUsedHints(newUsedHint.usedHints));
            oldUsedHint.usedHints = newParsedUsedHints.ToString();
            oldUsedHint.count = newParsedUsedHints.TotalCount;
        }
    }

    /// <summary>
    /// The lookup entry may be new and not in usedHints; then filling in its string here
    /// changes nothing saved.
    /// </summary>
    public ParsedUsedHints ParsedUsedHintsOnLevel(Level level)
    {
        UsedHint usedHint = GetOrCreateUsedHint(level);

        string usedHintsString = usedHint.usedHints;

        if (usedHintsString == string.Empty) {
            // Builds one comma fewer than the word count, so 3 words give ",," with three empty
            // slots.
            for (int i = 0; i < level.GetWordCount() - 1; i++)
            {
                usedHintsString += ",";
            }
            
            ParsedUsedHints parsedUsedHints = new ParsedUsedHints(usedHintsString);

            //Add from the old format
            if (usedHint.count > 0) {
                for (int i = 0; i < usedHint.count; i++)
                {
                    // Spreads an old-format total round-robin over the words: count 5 over 3 words
                    // gives 2, 2 and 1.
                    int wordIndex = i % level.GetWordCount();
                    parsedUsedHints.SetHintsForWordIndex(wordIndex, parsedUsedHints.GetHintsForWordIndex(wordIndex) + 1);
                }
            }
            // For an entry already in usedHints this converts it to the per-word form in place,
            // while count stays unchanged.
            usedHint.usedHints = parsedUsedHints.ToString();
            return parsedUsedHints;
        } else {
            // A stored per-word string is parsed and returned without any change.
            return new ParsedUsedHints(usedHintsString);
        }
    }

    /// <summary>
    /// This is the stored total; a level with no entry gives 0.
    /// </summary>
    public int HintsUsedOnLevel(Level level)
    {
        UsedHint usedHint = GetOrCreateUsedHint(level);
        return usedHint.count;
    }

    public UsedHint UseHintOnLevel(Level level, int wordIndex)
    {
        UsedHint usedHint = GetOrCreateUsedHint(level);

        // Spends one hint from the balance before recording where it went.
        hints--;

        // An old-format entry keeps only a total, which is first spread over its words.
        string usedHintsString = usedHint.count > 0 ? ParsedUsedHintsOnLevel(level).ToString() : usedHint.usedHints;

        if (usedHintsString == string.Empty) {
            // A fresh entry gets explicit zeros: 3 words give "0,0,0".
            for (int i = 0; i < level.GetWordCount() - 1; i++)
            {
                usedHintsString += "0,";
            }
            usedHintsString += "0";
        }

        ParsedUsedHints parsedUsedHints = new ParsedUsedHints(usedHintsString);

        // An entry that is new and not yet in usedHints is added once before the first hint is
        // recorded.
        if (!usedHints.Contains(usedHint)) {
            usedHints.Add(usedHint);
        }

        // count and the chosen word's slot each rise by one; for a slot at 0 with count 2, they
        // become 1 and 3.
        usedHint.count++;
        parsedUsedHints.SetHintsForWordIndex(wordIndex, parsedUsedHints.GetHintsForWordIndex(wordIndex) + 1);
        usedHint.usedHints = parsedUsedHints.ToString();

        Debug.Log("Used Hints: " + usedHint.usedHints);
        return usedHint;
    }

    /// <summary>
    /// A new entry is only added to usedHints by UseHintOnLevel; until then callers get a
    /// detached object.
    /// </summary>
    private UsedHint GetOrCreateUsedHint(Level level)
    {
        string lang = Localization.Instance.language.value;
        // A match needs the same pack, the same level id and the active language.
        UsedHint result = usedHints.Find((UsedHint hint) => hint.pack == level.PackId && hint.level == level.Id && hint.language == lang);

        return result ?? new UsedHint(lang, level.PackId, level.Id, 0);
    }
}

/// <summary>
/// One language's position, as a pack index and a zero-based level index within that pack.
/// </summary>
[System.Serializable]
public class Progress
{
    public string language;
	public int currentPack;
    public int currentLevelInPack;

    public Progress()
    {
    }

	public Progress(string language)
	{
        this.language = language;
	}

    /// <summary>
    /// The server's position is advanced one level, giving the next level to play.
    /// </summary>
    public Progress(ServerProgressModel progress)
    {
        this.language = progress.Language;
        this.currentPack = progress.CurrentPack;
        this.currentLevelInPack = progress.CurrentLevelInPack;
        IncrementLevel();
    }

    private void IncrementLevel()
    {
        int levelCountInPack = LevelManager.Instance.GetPack(currentPack).GetLevelCount();
        // Past the last level it wraps to level 0 of the next pack: with 20 levels, level 19
        // becomes level 0 of the next pack, and level 5 becomes 6.
        if (++this.currentLevelInPack > levelCountInPack - 1)
        {
            this.currentLevelInPack = 0;
            ++this.currentPack;
        }
    }
}

/// <summary>
/// A loadable singleton: IsLoaded turns true only once StartLoad has run Init, and with it Load.
/// </summary>
public class UserProperties : Singleton<UserProperties>, ILoadableSystem
{
    /// <summary>
    /// Key handed to FilePersistence on every platform but WebGL.
    /// </summary>
    protected static readonly byte[] sharedKey = DavinciConnector.Encryption.StringToByteArray("0000000000000000000000000000000000000000000000000000000000000000");
    /// <summary>
    /// Fallbacks used by the reward properties below.
    /// </summary>
    private static readonly int DEFAULT_HINT_REWARD = 9999;
    private static readonly int DEFAULT_SHARE_HINT_REWARD = 3;
    private static readonly int DEFAULT_STORE_SHARE_HINT_REWARD = 10;

    protected IPersistence dataPersistence;
    private readonly string settingsKey = "settings";
    private readonly string playerProgressKey = "playerProgress";

    public Syreza.Settings settings;
    public PlayerProgress playerProgress;

    private bool m_loaded;

    private void Awake()
    {
        Singleton<SystemLoader>.Instance.RegisterLoadable(this, "UserProperties");
    }

    /// <summary>
    /// Reward values come from client properties, with the constants above used when a property is
    /// absent.
    /// </summary>
    public int PackHintReward
    {
        get { return Spitfire.Common.GetClientProperty("packHintsReward", DEFAULT_HINT_REWARD); }
    }

    public int PackHintShareReward
    {
        get { return Spitfire.Common.GetClientProperty("shareHintsReward", DEFAULT_SHARE_HINT_REWARD); }
    }

    public int StoreHintShareReward
    {
        get { return Spitfire.Common.GetClientProperty("storeShareHintsReward", DEFAULT_STORE_SHARE_HINT_REWARD); }
    }

    public bool TutorialDuringGameShown
    {
        get
        {
            // Any nonzero stored value reads as true, unlike the equals-1 checks of the other
            // flags.
            int shown = PlayerPrefs.GetInt("tutorialDuringGameShown", 0);
            return Convert.ToBoolean(shown);
        }
        set
        {
            PlayerPrefs.SetInt("tutorialDuringGameShown", Convert.ToInt32(value));
        }
    }

    public bool IsPayer
    {
        get
        {
            int isPayer = PlayerPrefs.GetInt("IsPayer", 0);
            return isPayer == 1;
        }
        set
        {
            int isPayer = value ? 1 : 0;
            PlayerPrefs.SetInt("IsPayer", isPayer);
        }
    }

    /// <summary>
    /// Purchases are keyed by the product id's decimal text; only whether the key exists counts,
    /// not its value.
    /// </summary>
    public bool HasPurchasedProduct(long productId)
    {
        return PlayerPrefs.HasKey(productId.ToString());
    }

    public void ProductPurchased(long productId)
    {
        PlayerPrefs.SetInt(productId.ToString(), 1);
    }

    public bool IsNewPlayer
    {
        // brainSize 0 marks a new player; SoftUpdateBrainSize can only raise it.
        get { return playerProgress.brainSize == 0; }
    }

    public bool HideLevelPreviews
    {
        get
        {
            int hide = PlayerPrefs.GetInt("HideLevelPreviews", 0);
            return hide == 1;
        }
        set
        {
            int hide = value ? 1 : 0;
            PlayerPrefs.SetInt("HideLevelPreviews", hide);
        }
    }

    public bool IsOrganicInstall
    {
        get
        {
            int organic = PlayerPrefs.GetInt("OrganicInstall", 0);
            return organic == 1;
        }
        set
        {
            int organic = value ? 1 : 0;
            PlayerPrefs.SetInt("OrganicInstall", organic);
        }
    }

    public float GrossSpendUsd
    {
        get { return PlayerPrefs.GetFloat("Spend", 0f); }
        set { PlayerPrefs.SetFloat("Spend", value); }
    }

    public bool HasEnabledNotifications
    {
        get { return true; }
        set { }
    }

    /// <summary>
    /// On Android, until the retry flag is set, an old JSON save starts a merge. Otherwise settings
    /// and progress come from dataPersistence, with fresh objects as the defaults.
    /// </summary>
    private void Load()
    {
        // The (object) cast compares the reference directly, skipping any overloaded == operator.
        // The old file is read here and read again inside MigrateAndroidData.
        if (Application.platform == RuntimePlatform.Android
            && PlayerPrefs.GetInt("MigratedOldUserPropertiesRetry", 0) == 0
            && (object)LoadOldData() != null)
        {
            MigrateAndroidData();
        }
        else
        {
            Debug.Log("Player is either new or has been migrated.");
            // The flag is set on this path too, so later loads never look for the old file again.
            PlayerPrefs.SetInt("MigratedOldUserPropertiesRetry", 1);
            settings = dataPersistence.Get<Syreza.Settings>(settingsKey, new Syreza.Settings());
            playerProgress = dataPersistence.Get<PlayerProgress>(playerProgressKey, new PlayerProgress());
        }
    }

    /// <summary>
    /// Both puts run even if the first fails; the result is true only when both succeed.
    /// </summary>
    public bool Save()
    {
        bool settingsSaved = dataPersistence.Put(settingsKey, settings);
        bool progressSaved = dataPersistence.Put(playerProgressKey, playerProgress);
        return settingsSaved && progressSaved;
    }

    /// <summary>
    /// The store must be chosen first, as Load reads from it.
    /// </summary>
    private void Init()
    {
        if (AppUtils.Platform == RuntimePlatform.WebGLPlayer)
        {
            dataPersistence = new MemoryPersistence();
        }
        else
        {
            dataPersistence = new FilePersistence(Application.persistentDataPath + "/spitfire/", sharedKey);
        }
        Load();
    }

    /// <summary>
    /// Reads the legacy UserProperties.json and returns null when the file is absent or parsing
    /// yields null.
    /// </summary>
    private UserProperties LoadOldData()
    {
        string path = Application.persistentDataPath + "/UserProperties.json";
        if (File.Exists(path))
        {
            using (StreamReader reader = new StreamReader(path))
            {
                JSONNode node = JSONNode.Parse(reader.ReadToEnd());
                if ((object)node != null)
                {
                    // The instance only carries the parsed settings and progress back to the
                    // caller.
                    return new UserProperties
                    {
                        playerProgress = new PlayerProgress(node["progress"]),
                        settings = new Syreza.Settings(node["settings"])
                    };
                }
                Debug.Log("Could not open old data file: " + path);
            }
        }
        return null;
    }

    private void MigrateAndroidData()
    {
        Debug.Log("Player has old data but has not migrated to new save system.");
        UserProperties oldData = LoadOldData();
        // Settings are taken from the old save as they are, with no merge.
        settings = oldData.settings;

        PlayerProgress oldProgress = oldData.playerProgress;
        PlayerProgress newProgress = dataPersistence.Get<PlayerProgress>(playerProgressKey, new PlayerProgress());

        playerProgress = new PlayerProgress();
        // Scalars take the larger of old and new: 12 and 40 hints give 40.
        playerProgress.brainSize = Mathf.Max(oldProgress.brainSize, newProgress.brainSize);
        // The old save does not keep this flag, so the new save's value is kept too.
        playerProgress.firstPackCompleted = oldProgress.firstPackCompleted || newProgress.firstPackCompleted;
        playerProgress.hints = Mathf.Max(oldProgress.hints, newProgress.hints);
        playerProgress.hintShareRemaining = Mathf.Max(oldProgress.hintShareRemaining, newProgress.hintShareRemaining);
        // tutorialShown comes from the old save alone.
        playerProgress.tutorialShown = oldProgress.tutorialShown;

        int oldProgressCount = 0;
        if (oldProgress.progress != null)
        {
            oldProgressCount = oldProgress.progress.Count;
        }
        int newProgressCount = 0;
        if (newProgress.progress != null)
        {
            newProgressCount = newProgress.progress.Count;
        }

        // With equal, nonzero list counts, the list whose last entry is further wins: the higher
        // pack, or on a pack tie the higher level, with the new list winning ties. An old last
        // pack 3 against a new last pack 2 picks the old list.
        if (oldProgressCount > 0 && newProgressCount > 0 && oldProgressCount == newProgressCount)
        {
            int oldPack = oldProgress.progress.Last().currentPack;
            int newPack = newProgress.progress.Last().currentPack;
            if (oldPack == newPack)
            {
                int oldLevel = oldProgress.progress.Last().currentLevelInPack;
                int newLevel = newProgress.progress.Last().currentLevelInPack;
                playerProgress.progress = oldLevel > newLevel ? oldProgress.progress : newProgress.progress;
            }
            else
            {
                playerProgress.progress = oldPack > newPack ? oldProgress.progress : newProgress.progress;
            }
        }
        else
        {
            // Otherwise the longer list wins, the new one on a tie; if the winner is null an empty
            // list takes its place.
            playerProgress.progress = newProgressCount >= oldProgressCount ? newProgress.progress : oldProgress.progress;
            if (playerProgress.progress == null)
            {
                playerProgress.progress = new List<Progress>();
            }
        }
        // These setters act on the entry for the current language only, in the list just chosen;
        // they run after the counts above, as reading the current pack adds a missing entry.
        playerProgress.SetCurrentLevelInPack(Mathf.Max(oldProgress.GetCurrentLevelInPack(), newProgress.GetCurrentLevelInPack()));
        playerProgress.SetCurrentPack(Mathf.Max(oldProgress.GetCurrentPack(), newProgress.GetCurrentPack()));

        int oldUsedHintsCount = 0;
        if (oldProgress.usedHints != null)
        {
            oldUsedHintsCount = oldProgress.usedHints.Count;
        }
        int newUsedHintsCount = 0;
        if (newProgress.usedHints != null)
        {
            newUsedHintsCount = newProgress.usedHints.Count;
        }
        // usedHints lists are not merged: the longer list is kept whole, the new one on a tie.
        playerProgress.usedHints = newUsedHintsCount >= oldUsedHintsCount ? newProgress.usedHints : oldProgress.usedHints;

        // The retry flag is set only after a successful save, so a failed migration is tried again
        // on the next load.
        if (Save())
        {
            PlayerPrefs.SetInt("MigratedOldUserPropertiesRetry", 1);
            PlayerPrefs.Save();
            Debug.Log("Player migrated to new save system.");
            // Reports the migration outcome as a custom analytics event.
            Answers.LogCustom("Data Migration Android", new Dictionary<string, object> { { "success", "true" } });
        }
        else
        {
            Debug.LogException(new UnityException("Failed to migrate old data to new system somehow!"));
            Answers.LogCustom("Data Migration Android", new Dictionary<string, object> { { "success", "false" } });
        }
    }

    public bool IsLoaded()
    {
        return m_loaded;
    }

    /// <summary>
    /// m_loaded is set only after Init returns, so an exception during loading leaves IsLoaded
    /// false.
    /// </summary>
    public void StartLoad()
    {
        Init();
        m_loaded = true;
    }

    public ILoadableSystem[] GetDependencies()
    {
        // Declares no dependencies.
        return new ILoadableSystem[0];
    }
}

namespace Syreza
{
    /// <summary>
    /// Saved user settings; sound starts on for a new save.
    /// </summary>
    [System.Serializable]
    public class Settings
    {

        public string language;
        public bool soundOn;

        public Settings()
        {
            this.soundOn = true;
        }

        /// <summary>
        /// this() sets soundOn first, and the value read from the "sound" key then replaces it.
        /// </summary>
        public Settings(JSONNode node) : this()
        {
            this.soundOn = node["sound"].AsBool;
            this.language = (string)node["language"];
        }

        public bool IsSoundOn()
        {
            return this.soundOn;
        }

        public void SetSoundOn(bool value)
        {
            this.soundOn = value;
        }
    }
}
