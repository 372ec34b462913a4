/*
 * Extends navigation so each pushed screen updates the shared header: the Campaign screen resets
 * the header theme to the default, and a non-modal push sets the back button from the screen's
 * ShowBackButton flag and passes the screen to the rewarded video button.
 */
using Fenlera;
using UnityEngine;
using Syreza;

public class WBNavigationManager : NavigationManager {
	[SerializeField]
	private GameObject m_backButton;
	[SerializeField]
	private GameObject m_rightButton;
	[SerializeField]
	private ThemedGroup m_headerViewThemedGroup;

	public ThemedGroup headerThemedGroup {
		get {
			return m_headerViewThemedGroup;
		}
	}

	protected override void InvokePushOnViewController(ViewController pushedViewController) {
		// Base push handling runs first, then the header changes.
		base.InvokePushOnViewController(pushedViewController);
		
		// Controllers of other types get only the base handling.
		WBViewController wbViewController = pushedViewController as WBViewController;

		if (wbViewController != null) {
			if (wbViewController.Screen == WBViewController.ScreenName.Campaign) {
				m_headerViewThemedGroup.ApplyTheme(Singleton<CampaignManager>.Instance.DefaultTheme());
			}

			if (pushedViewController.isModal == false) {
				m_backButton.CustomActivate(wbViewController.ShowBackButton);

				// The right button is the rewarded-video button; the pushed screen decides whether it shows.
				RewardedVideoButton rewardedVideoButton = m_rightButton.GetComponent<RewardedVideoButton>();
				if (rewardedVideoButton != null) {
					rewardedVideoButton.SetCurrentViewAndUpdate(wbViewController);
				}
			}
		}
	}
}
