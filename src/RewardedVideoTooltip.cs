/*
 * Shows a one-line localized hint next to the rewarded-video button for at most one showing per
 * session and only in the first few sessions. A PlayerPrefs counter tracks those sessions. The
 * text is rebuilt when the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;


public class RewardedVideoTooltip : MonoBehaviour
{
	const string TOOLTIP_SHOWN_KEY		= "RewardedVideoTooltipShown";
	const int MAX_SHOW_TOOLTIP_AMOUNT	= 3;

	[SerializeField]
	Text m_text;

	bool tooltipWasShownThisSession = false;

	void Awake()
	{
		gameObject.SetActive (false);
	}
		
	void Start()
	{
		Singleton<Localization>.Instance.LocalizationChanged += OnLocalizationChanged;
	}

	void OnDestroy()
	{
		if (Singleton<Localization>.Instance != null)
		{
			Singleton<Localization>.Instance.LocalizationChanged -= OnLocalizationChanged;
		}
	}

	void OnLocalizationChanged(Language newLanguage)
	{
		UpdateText ();
	}

	void UpdateText()
	{		
		// The localized template takes {0} and {1} as the opening and closing colour tags around
		// the highlighted part. The whole result is then uppercased.
		m_text.text = string.Format(Singleton<Localization>.Instance.GetString("tooltip_rewardedvideo_text"),"<color=#FF4E9AFF>","</color>").ToUpper();
	}

	public void Show()
	{
		// The counter defaults to 1 and increases on each showing, so values 1, 2 and 3 allow a
		// showing while 4 stops it. In the editor the count is ignored, but the once-per-session
		// rule still applies.
		int showAmount = PlayerPrefs.GetInt (TOOLTIP_SHOWN_KEY, 1);

		if (!tooltipWasShownThisSession) {
			if (showAmount <= MAX_SHOW_TOOLTIP_AMOUNT || Application.isEditor) {
				tooltipWasShownThisSession = true;
				PlayerPrefs.SetInt (TOOLTIP_SHOWN_KEY, showAmount + 1);
				UpdateText ();
				gameObject.SetActive (true);
			} 
		} 
	}
	public void Hide()
	{
		gameObject.SetActive (false);
	}
}
