/*
 * Drives a single answer letter tile: its text, its theme colours and a hint overlay that a
 * CanvasGroup fades and scales in. Pooled tiles hide the overlay again when they are reused, and
 * AnswerController triggers the reveals.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fenlera;

public class AnswerTileController : MonoBehaviour
{
	[SerializeField]
	Text m_tileText;

	[SerializeField]
	Image m_emptyTileBorder;

	[SerializeField]
	Image m_tileBackground;

	[SerializeField]
	CanvasGroup m_hintTileCanvasGroup;

	ThemeModel m_themeModel;

	/// <summary>
	/// Called when the pool spawns this tile, so a reused tile starts with its hint overlay hidden.
	/// </summary>
	void OnSpawned()
	{
		HideHintTile();
	}

	public void SetText(string letter)
	{
		m_tileText.text = letter;
		m_tileText.fontSize = 52;
	}

	public void ShowAnswerHintTile(float delay)
	{
		m_hintTileCanvasGroup.alpha = 1;
		// The overlay becomes visible at once and grows from its current scale, zero after a hide,
		// to full size over half a second after the delay.
		m_hintTileCanvasGroup.transform.DOScale (Vector3.one, .5f)
			.SetDelay (delay)
			.SetEase (Ease.OutExpo);
	}

	public void HideHintTile()
	{
		m_hintTileCanvasGroup.alpha = 0;

		// Killing tweens first stops a pending delayed reveal from growing the overlay after it
		// has been hidden.
		m_hintTileCanvasGroup.transform.DOKill ();
		m_hintTileCanvasGroup.transform.localScale = Vector3.zero;
	}

	public void ApplyTheme(ThemeModel themeModel)
	{
		// A null theme falls back to the campaign default theme.
		m_themeModel = themeModel ?? Singleton<CampaignManager>.Instance.DefaultTheme ();

		m_tileText.color 		= m_themeModel.GetColorForType (ThemeModel.ColorType.TileForeground);
		m_tileBackground.color 	= m_themeModel.GetColorForType (ThemeModel.ColorType.TileBackground);
		m_emptyTileBorder.color = m_themeModel.GetColorForType (ThemeModel.ColorType.TileSelectedForeground);
	}
}
