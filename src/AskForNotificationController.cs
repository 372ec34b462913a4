/*
 * Prompts players who haven't enabled notifications to turn them on. It listens for level
 * completions, delayed by half a second, and for rewarded-video rewards. Each trigger asks
 * AskToEnableNotificationsConfig whether the popup is due, and showing the popup schedules the
 * next retry. Confirming records the choice and initializes Firebase messaging.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Zenject;
using Syreza;
using Fenlera;

public class AskForNotificationController : MonoBehaviour
{
	[SerializeField]
	Fenlera.AlertViewNew m_askForNotificationAlertPrefab;

	void Awake()
	{
	}

	void Start()
	{
		if (!Singleton<UserProperties>.Instance.HasEnabledNotifications) {
			// The Rx subscription is tied to this object by AddTo, while the ad event handler is
			// detached manually in OnDestroy.
			MessageBroker.Default.Receive<LevelCompletedMessage> ().Delay (TimeSpan.FromSeconds (0.5f)).Subscribe (TryShowAlert).AddTo (this);
			Singleton<AdManager>.Instance.OnRewardedVideoReceivedReward += TryShowAlert;
		}
	}

	void OnDestroy()
	{
		if (Singleton<AdManager>.Instance != null) {
			Singleton<AdManager>.Instance.OnRewardedVideoReceivedReward -= TryShowAlert;
		}
	}

	void TryShowAlert()
	{
		AskToEnableNotificationsConfig config = AskToEnableNotificationsConfig.GetConfig ();

		// The config decides whether the popup is due, which limits how often the triggers
		// actually show it.
		if (config.ShouldShowPopup()) {
			ShowAlert ();
		}
	}

	void TryShowAlert(LevelCompletedMessage message)
	{
		TryShowAlert ();
	}

	void ShowAlert()
	{
		var localization = Singleton<Localization>.Instance;
		MessageChoiceAlertData data = new MessageChoiceAlertData
		{
			OnConfirm 		= OnConfirmClick,
			titleText 		= localization.GetUpperCaseString("notification_enable_alert_title"),
			bodyText 		= localization.GetUpperCaseString("notification_enable_alert_body"),
			confirmButtonText 	= localization.GetUpperCaseString("notification_enable_alert_button_ok"),
			cancelButtonText	= localization.GetUpperCaseString("notification_enable_alert_button_cancel")
		};

		Singleton<AlertViewManagerNew>.Instance.Show(m_askForNotificationAlertPrefab, data);


		// The retry is scheduled as soon as the alert appears, whatever the player then chooses.
		AskToEnableNotificationsConfig.GetConfig ().ScheduleNextTimeToRetry ();
	}

	void OnConfirmClick()
	{
		Singleton<UserProperties>.Instance.HasEnabledNotifications = true;

		Singleton<FirebaseMessagingInitializer> .Instance.InitializeFirebase ();
	}
}
