/*
 * Shows a status line under the board that fades in and out with DOTween, starting blank each time
 * the object is enabled. Its main use is a "solved by N players" line, whose count comes from the
 * level manager either at once or through a callback.
 */
using UnityEngine;
using DG.Tweening;
using Fenlera;
using UnityEngine.UI;
using System.Globalization;

[RequireComponent(typeof(Text))]
public class BoardStatusText : MonoBehaviour
{
    string m_currentStatus;

    Text m_textField;

    private void Awake()
    {
        m_textField = GetComponent<Text>();
        m_textField.text = string.Empty;
    }

    /// <summary>
    /// Clearing on enable makes a reopened board start with an empty, transparent status.
    /// </summary>
    private void OnEnable()
    {
        Clear();
    }

    public void ShowSolvedByStatus(Level levelData)
    {
        Clear();
        var localization = Localization.Instance;
        // The localized pieces surround a {0} slot, which string.Format fills with the grouped
        // count: 12345 becomes "12,345" under the invariant culture.
        var solvedByText = localization.GetUpperCaseString("solved_by") + " {0} " + localization.GetUpperCaseString("players");

        int solvedBy = LevelManager.Instance.GetSolvedBy(levelData.PackId, levelData.Id);

        // A count of zero or less means no usable value is on hand, so it is requested again with
        // a callback. The callback writes only if nothing else has been displayed since the Clear
        // above and the count is positive.
        if (solvedBy <= 0)
        {
            LevelManager.Instance.GetSolvedBy(levelData.PackId, levelData.Id, count =>
            {
                if (m_textField.text == string.Empty && count > 0)
                {
                    Display(string.Format(solvedByText, count.ToString("#,#", CultureInfo.InvariantCulture)));
                }
            });
        }
        else
        {
            Display(string.Format(solvedByText, solvedBy.ToString("#,#", CultureInfo.InvariantCulture)));
        }
    }

    public void Display(string statusText)
    {
        m_textField.text = statusText;
        FadeIn();
    }

    public void FadeIn()
    {
        // Killing running tweens first stops an earlier fade from fighting this one. The true flag
        // makes the fade run on unscaled time, so it still plays while the game is paused.
        DOTween.Kill(m_textField, false);
        m_textField.DOFade(1f, 0.3f).SetUpdate(UpdateType.Normal, true);
    }

    public void FadeOut()
    {
        DOTween.Kill(m_textField, false);
        m_textField.DOFade(0f, 0.3f).SetUpdate(UpdateType.Normal, true);
    }

    void Clear()
    {
        m_textField.text = string.Empty;
        DOTween.Kill(m_textField, false);
        // A zero-length fade sets alpha to 0 at once, leaving the text invisible until the next
        // Display.
        m_textField.DOFade(0f, 0f).SetUpdate(UpdateType.Normal, true);
    }
}
