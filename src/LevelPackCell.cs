/*
 * Displays one level pack row in the pack table. Init fills the title, brain points and icon, then
 * compares the pack id with the player's current pack to either dim and lock the row or enable it
 * and wire its button to the click callback.
 */
using System;
using Fenlera;
using PathologicalGames;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class LevelPackCell : TableViewCell {

	public Image iconImage;
	public Text title;
	public Text brain;
	public Image arrowAccessoryImage;
	public Image lockAccessoryImage;

	Button button;
	CanvasGroup canvasGroup;

	void Awake() {
		button = GetComponent<Button>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void SetIconImage(Sprite icon) {
		iconImage.sprite = icon;
	}

	void SetTitle(string title) {
		this.title.text = title;
	}

	void SetBrainSize(int brainSize) {
		brain.text = (Singleton<Localization>.Instance.GetString("total_brain_points") + " " + brainSize).ToUpper();
	}

	/// <summary>
	/// Called again each time a pooled cell is reused. row is set to pack.Id, so the click callback
	/// receives the pack id. The icon falls back to an IconsManager lookup by pack name when the
	/// pack has no sprite.
	/// </summary>
	public void Init(Pack pack, Action<int> onClick) {
		this.onClick = onClick;
		row = pack.Id;

		SetTitle(Singleton<Localization>.Instance.GetString(pack.Name).ToUpper()); 
		SetBrainSize(pack.GetBrainSizeValue()); 
		var icon = (pack.Sprite != null ? pack.Sprite : Singleton<IconsManager>.Instance.GetIcon(pack.Name));
		SetIconImage(icon);		
		UpdateState(pack.Id); 
	}

	/// <summary>
	/// In the Creator environment every pack is open. Otherwise, with current pack 3, packs 0 to 2
	/// show as completed, pack 3 as current and pack 4 onward as locked.
	/// </summary>
	void UpdateState(int packId) {
		if(Syreza.Environment.CurrentEnvironmentType == Syreza.EnvironmentType.Creator){
			SetLayoutUnlocked();
			return;
		}
		if (Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack() > packId) {
			SetLayoutCompleted();
		}
		else if (Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack() == packId) {
			SetLayoutCurrent();
		}
		else {
			SetLayoutLocked();
		}
	}

	void SetLayoutLocked() {
		DisableRow();
	}

	void SetLayoutUnlocked() {
		EnableRow();
	}

	void SetLayoutCompleted() {
		EnableRow();
	}

	void SetLayoutCurrent() {
		EnableRow();
	}

	void DisableRow() {
		canvasGroup.alpha = 0.5f;
		arrowAccessoryImage.enabled = false;
		lockAccessoryImage.enabled = true;
		button.onClick.RemoveAllListeners();
	}

	void EnableRow() {
		canvasGroup.alpha = 1f;
		arrowAccessoryImage.enabled = true;
		lockAccessoryImage.enabled = false;
		// Clearing first stops a recycled cell from stacking listeners from earlier Init calls, so
		// one click fires the callback once.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => onClick(row));
	}
}
