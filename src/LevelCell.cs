/*
 * Fills one row of a scrolling level list. Init localizes the row title from the zero-based row
 * index, then picks a locked, current or completed look. For default levels it compares the row
 * with the player's saved progress; for challenge levels it uses the challenge manager's progress.
 * In the tutorial environment every row is shown unlocked. Enabled rows rebind the button to call
 * the stored onClick with the row index, while locked rows drop every button listener and may show
 * a placeholder instead of the board.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

public class LevelCell : TableViewCell
{
    [SerializeField]
    private Text m_titleText;

    [SerializeField]
    private Text m_infoText;

    [SerializeField]
    private LevelPreview m_levelPreview;

    [SerializeField]
    private Image m_background;

    [SerializeField]
    private Image m_separator;

    [SerializeField]
    private Image m_arrowIcon;

    [SerializeField]
    private Image m_lockIcon;

    CanvasGroup m_canvasGroup;
    Button m_button;

    void Awake()
    {
        m_button = GetComponent<Button>();
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    void SetTitle(String title)
    {
        m_titleText.text = title.ToUpper();
    }

    void SetInfo(String info)
    {
        m_infoText.text = info.ToUpper();
    }

    void ShowLevelPreview(Level level)
    {
        m_levelPreview.InitializeLevelPreview(level, false);
    }

    /// <summary>
    /// Renders a 1x1 board holding a single question mark, passing true so the preview draws that
    /// tile instead of skipping it. The temporary level can be destroyed straight away because the
    /// preview reads it only while building the mesh.
    /// </summary>
    void HideLevelPreview()
    {
        Level level = ScriptableObject.CreateInstance<Level>();
        level.Width = 1;
        level.Height = 1;
        level.BoardString = "?";
        m_levelPreview.InitializeLevelPreview(level, true);
        Destroy(level);
    }

    public void Init(Level level, int row, Action<int> onClick)
    {
        this.onClick = onClick;
        this.row = row;

        // The localized template carries a %d placeholder that is replaced by the one-based row
        // number, so row 0 shows as level 1.
        String levelString = Fenlera.Singleton<Localization>.Instance.GetString("levelN");
        levelString = levelString.Replace("%d", "" + (row + 1));
        SetTitle(levelString);
        UpdateState(level, row);
    }

    /// <summary>
    /// For default levels the pack decides first: a pack before the player's current one is
    /// completed, a later pack is locked, and only inside the current pack is the row compared with
    /// the current level. With current pack 2 and level 5, row 3 of pack 2 is completed, row 5 is
    /// current and row 6 is locked. Levels of any other type get no layout change here.
    /// </summary>
    void UpdateState(Level level, int row)
    {
        if (Syreza.Environment.CurrentEnvironmentType == Syreza.EnvironmentType.Tutorial)
        {
            this.SetLayoutUnlocked(level, row);
            return;
        }

        if (level.IsDefault())
        {
            int progressPack = Fenlera.Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack();

            if (progressPack > level.PackId)
            {
                this.SetLayoutCompleted(level, row);
            }
            else if (progressPack == level.PackId)
            {
                int progressLevel = Fenlera.Singleton<UserProperties>.Instance.playerProgress.GetCurrentLevelInPack();

                if (progressLevel > row)
                {
                    this.SetLayoutCompleted(level, row);
                }
                else if (progressLevel == row)
                {
                    this.SetLayoutCurrent(level, row);
                }
                else
                {
                    this.SetLayoutLocked(level);
                }
            }
            else
            {
                this.SetLayoutLocked(level);
            }
        }
        else if (level.IsChallenge())
        {
            int progressLevel = Fenlera.Singleton<ChallengeManager>.Instance.GetCurrentLevel();

            if (progressLevel > row)
            {
                this.SetLayoutCompleted(level, row);
            }
            else if (progressLevel == row)
            {
                this.SetLayoutCurrent(level, row);
            }
            else
            {
                this.SetLayoutLocked(level);
            }
        }
    }

	void SetLayoutLocked(Level level)
    {
		this.DisableRow(level);
        SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved"));
    }

    /// <summary>
    /// Same text as the current layout: a hint count of 0, 1 or more picks one of three localized
    /// strings, and the last has %d replaced by the count.
    /// </summary>
    void SetLayoutUnlocked(Level level, int row)
    {
        this.EnableRow(level);

        int hintsUsed = GetHintsUsedOnLevel(level);

		if (hintsUsed == 0)
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved"));
        }
        else if (hintsUsed == 1)
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved_1_hint"));
        }
        else
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved_n_hints").Replace("%d", "" + hintsUsed));
        }
    }

    void SetLayoutCurrent(Level level, int row)
    {
        this.EnableRow(level);
        
        int hintsUsed = GetHintsUsedOnLevel(level);

        if (hintsUsed == 0)
        { 
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved"));
        }
        else if (hintsUsed == 1)
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved_1_hint"));
        }
        else
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("not_solved_n_hints").Replace("%d", "" + hintsUsed));
        }
    }

    /// <summary>
    /// Sets the text before enabling the row, unlike the other layouts. The result is the same,
    /// because EnableRow never touches the info text.
    /// </summary>
    void SetLayoutCompleted(Level level, int row)
    {
        int hintsUsed = GetHintsUsedOnLevel(level);

        if (hintsUsed == 0)
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("solved_no_hints_no_time"));
        }
        else if (hintsUsed == 1)
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("solved_1_hint_no_time"));
        }
        else
        {
            SetInfo(Fenlera.Singleton<Localization>.Instance.GetString("solved_n_hints_no_time").Replace("%d", "" + hintsUsed));
        }

        this.EnableRow(level);
    }

    /// <summary>
    /// Returns 0 for levels that are neither default nor challenge, such as user-created ones.
    /// </summary>
    int GetHintsUsedOnLevel(Level level)
    {
        int hintsUsed = 0;

        if (level.IsDefault())
        {
            hintsUsed = Fenlera.Singleton<UserProperties>.Instance.playerProgress.HintsUsedOnLevel(level);
        }
        else if (level.IsChallenge())
        {
            hintsUsed = Fenlera.Singleton<ChallengeManager>.Instance.HintsUsedOnLevel(level);
        }

        return hintsUsed;
    }

    void OnDespawned()
    {
        m_levelPreview.ClearMesh();
    }

    /// <summary>
    /// Removing every listener leaves the button with no action, so a locked row cannot be opened.
    /// </summary>
    void DisableRow(Level level)
    {
        m_canvasGroup.alpha = 0.5f;
        m_arrowIcon.enabled = false;
        m_lockIcon.enabled = true;
        m_button.onClick.RemoveAllListeners();
        
            if (Fenlera.Singleton<UserProperties>.Instance.HideLevelPreviews)
            {
			   HideLevelPreview();
		   }
		   else
		   {
			   ShowLevelPreview(level);
		   }
       
    }

    /// <summary>
    /// Clearing the listeners first stops repeated Init calls on one cell from stacking callbacks.
    /// The lambda reads the row field only when tapped, so a tap always reports the row from the
    /// latest Init.
    /// </summary>
    void EnableRow(Level level)
    {
        m_canvasGroup.alpha = 1f;
        m_arrowIcon.enabled = true;
        m_lockIcon.enabled = false;
        m_button.onClick.RemoveAllListeners();
        m_button.onClick.AddListener(() =>
        {
            this.onClick(row);
        });
        ShowLevelPreview(level);
    }
}
