/*
 * Controls the button that offers a rewarded video, using a state machine with ReadyToWatch,
 * Pending and Disabled states. UpdateState chooses the state from the current view, ad
 * availability and RewardedVideoConfig. It reruns on ad load or dismiss, on view change and on
 * regaining focus. While Pending, a countdown subscription shows the remaining time and switches
 * to ReadyToWatch when it ends. Enter and exit handlers swap click listeners and the pulse effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Syreza;
using System;
using UniRx;
using Fenlera;
using Zenject;

public class RewardedVideoButton : MonoBehaviour
{
	enum ButtonState
	{
		None,
		ReadyToWatch,
		Pending,
		Disabled
	}

	[SerializeField]
	Text m_countdownText;

	[SerializeField]
	PulseAnimation m_strokePulse;

	[SerializeField]
	Button m_button;

	[SerializeField]
	RewardedVideoTooltip m_tooltip;

	/// <summary>
	/// The pending colour is the same white with low alpha, so the waiting button looks faded.
	/// </summary>
	Color32 m_readyToWatchColor = new Color32 (255, 255, 255, 255);
	Color32 m_pendingColor = new Color32 (255, 255, 255, 75);

	IDisposable m_timerSubscription;
	WBViewController m_currentView;
	StateMachine<ButtonState> m_stateMachine;

	void Awake()
	{
		m_stateMachine = StateMachine<ButtonState>.Initialize (this, ButtonState.None);
	}

	void Start()
	{
		Singleton<AdManager>.Instance.OnRewardedVideoLoaded += UpdateState;
		Singleton<AdManager>.Instance.OnRewardedVideoDismissed += UpdateState;
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// The countdown is disposed on focus loss and rebuilt from the due time on return, so it
		// never runs while the app is in the background.
		if (hasFocus) {
			UpdateState ();
		} else {
			TryKillTimer ();
		}
	}

	void ReadyToWatch_Enter()
	{
		m_countdownText.text = string.Empty;
		m_button.gameObject.CustomActivate (true);
		m_button.targetGraphic.color = m_readyToWatchColor;
		m_button.onClick.AddListener (OnWatchVideoClick);

		if (m_strokePulse != null) {
			m_strokePulse.Play ();
		}
	}
		
	void ReadyToWatch_Exit()
	{
		m_button.onClick.RemoveListener (OnWatchVideoClick);

		if (m_strokePulse != null) {
			m_strokePulse.StopAndReset ();
		}
	}

	void Pending_Enter()
	{
		m_button.targetGraphic.color = m_pendingColor;
		m_button.gameObject.CustomActivate (true);
		m_button.onClick.AddListener (OnTimerClick);
	}

	void Pending_Exit()
	{
		TryKillTimer ();

		m_button.onClick.RemoveListener (OnTimerClick);
	}

	void Disabled_Enter()
	{
		// Both click handlers are removed because the previous state could have been either
		// Pending or ReadyToWatch.
		m_button.onClick.RemoveListener (OnTimerClick);
		m_button.onClick.RemoveListener (OnWatchVideoClick);

		m_button.gameObject.CustomActivate (false);
	}

	public void SetCurrentViewAndUpdate(WBViewController viewController)
	{
		m_currentView = viewController;
		UpdateState ();
	}

	void UpdateState()
	{
		RewardedVideoConfig config = RewardedVideoConfig.GetConfig ();

		// The button appears only when a view is set, the view shows its right button, a video is
		// loaded and the impression cap isn't reached. The tooltip is shown only on the main
		// screen.
		if (m_currentView != null && m_currentView.ShowRightButton && 
			Singleton<AdManager>.Instance.IsRewardedVideoReady() &&
			!config.HasExceededMaxImpressions)
		{
			if (config.HasCountdownTime) {
				// For example, if the last impression was 20 minutes ago and CountdownTime is 30,
				// the button stays Pending for another 10 minutes.
				DateTime watchDueTime	= Singleton<AdManager>.Instance.LastImpression.AddMinutes (config.CountdownTime);

				if (DateTime.Now >= watchDueTime) {
					m_stateMachine.ChangeState (ButtonState.ReadyToWatch);

					if (m_currentView.Screen == WBViewController.ScreenName.Main) {
						m_tooltip.Show ();
					} else {
						m_tooltip.Hide ();
					}
				} else {
					TryCreateTimer (watchDueTime);
					m_stateMachine.ChangeState (ButtonState.Pending);
				}
			} else {
				m_stateMachine.ChangeState (ButtonState.ReadyToWatch);

				if (m_currentView.Screen == WBViewController.ScreenName.Main) {
					m_tooltip.Show ();
				} else {
					m_tooltip.Hide ();
				}
			}
		} else {
			m_stateMachine.ChangeState (ButtonState.Disabled);
			m_tooltip.Hide ();
		}
	}

	void TryCreateTimer(DateTime dueTime)
	{
		// At most one countdown exists, and later calls keep the running one. The format is
		// hh:mm:ss when there are hours left and mm:ss otherwise, so 3725 seconds shows 01:02:05
		// and 125 shows 02:05.
		if (m_timerSubscription == null) {
			m_timerSubscription = CountdownTimerHelper.TimerFromDateTime (dueTime)
				.Do (secondsLeft => 
				{
					TimeSpan time = TimeSpan.FromSeconds (secondsLeft);

					if (time.Hours > 0) {
						m_countdownText.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
					} else {
						m_countdownText.text = string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);	
					}
				}).DoOnCompleted (() =>
				{
					m_stateMachine.ChangeState (ButtonState.ReadyToWatch);
				}).Subscribe ();
		}
	}

	void TryKillTimer()
	{
		if (m_timerSubscription != null) {
			m_timerSubscription.Dispose ();
			m_timerSubscription = null;
		}
	}

	void OnTimerClick()
	{
		Spitfire.DavinciEvents.LogEvent (DavinciEventType.GuiInteraction, m_currentView.Screen.ToString(), "RewardedVideoButton", "TimerClicked");

		SnackbarData data = new SnackbarData
		{
			message 		= Singleton<Localization>.Instance.GetUpperCaseString ("free_hint_available_soon"),
			type 			= SnackbarType.Info,
		};

		Singleton<SnackbarManager>.Instance.Show (data);
	}

	void OnWatchVideoClick()
	{
		// Taps are ignored while any alert is already on screen.
		if (Singleton<AlertViewManagerNew>.Instance.IsShowingAlert) {
			return;
		}

		Spitfire.DavinciEvents.LogEvent (DavinciEventType.GuiInteraction, m_currentView.Screen.ToString (), "RewardedVideoButton", "PopupShown");

		if (m_strokePulse != null) {
			m_strokePulse.StopAndReset ();
		}

		Singleton<AdManager>.Instance.ShowRewardedVideoAlert ();

		m_tooltip.Hide ();
	}
}
