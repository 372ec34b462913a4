/*
 * Shows the localized text for key in the attached Text, registering with Localization in Start so
 * later language changes reach it and unregistering on destroy. Each new text also asks a
 * ResizeWidthToText, if present, to refit the width.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fenlera;

[RequireComponent(typeof(Text))]
public class LocalizedString : MonoBehaviour {
	public string key;
	Text text;
	
	[SerializeField]
	private bool caps = true;

	void Start() {
		Singleton<Localization>.Instance.registerForUpdates(this);
		text = GetComponent<Text>();
		// OnEnable runs before Start, while text is still unset, so this is the first call that
		// changes the display.
		UpdateText();
	}

	void OnEnable() {
		UpdateText();
	}

	void OnDestroy() {
		if (Singleton<Localization>.Instance != null) {
			Singleton<Localization>.Instance.unregisterForUpdates(this);
		}
	}
	
	public void UpdateText() {
		SetText(Singleton<Localization>.Instance.GetString(key));
	}
	
	public void SetText(string localized) {
		if (text != null) {
			// Turns a literal backslash-n pair into a line break.
			localized = localized.Replace("\\n", Environment.NewLine);
			localized = localized.Replace(">", String.Empty).Replace("<", String.Empty); // I thinks lang team left > and < characters in the strings. We need to get rit of them.
			
			// Greek is left as written; every other language is upper-cased when caps is set.
			if (caps && !Singleton<Localization>.Instance.language.isLanguage(Language.GREEK.value)) {
				localized = localized.ToUpper();
			}
			
			text.text = localized;
			NotifyResize();
		}
	}
	
	void NotifyResize() {
		ResizeWidthToText resizeScript = GetComponent<ResizeWidthToText>();
		if (resizeScript != null) {
			resizeScript.UpdateWidth();
		}
	}
}
