/*
 * Keeps this RectTransform's width equal to the measured width of its Text and re-runs a
 * registered Align after each resize.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeWidthToText : MonoBehaviour {

	private Text text;
	private string previousText;
	[HideInInspector]
	public Align alignmentRelation;

	// Use this for initialization
	void Start() {
		UpdateWidth();
	}

	void Update() {
		// Polls every frame; only a changed string triggers a new measurement.
		if (text.text != previousText) {
			UpdateWidth();
		}
	}

	public void UpdateWidth() {
		// Fetched on each call, so callers such as LocalizedString can trigger this before Start.
		text = GetComponent<Text>();
		previousText = text.text;

		GUIStyle style = new GUIStyle();
		style.font = text.font;
		style.fontSize = text.fontSize;
		Vector2 size = style.CalcSize(new GUIContent(text.text));
		RectTransform rt = (RectTransform)transform;
		// Height is kept; only width follows the measured text.
		rt.sizeDelta = new Vector2(size.x, rt.sizeDelta.y);

		if (alignmentRelation) {
			alignmentRelation.DoAlignment();
		}
	}

	void NotifyAlignment() {
		Align align = GetComponent<Align>();
		if (align != null) {}
	}
}
