/*
 * Schedules local notifications whenever the app is paused or quits. It sets a challenge reminder
 * for 10:00 the next day when challenges are on and nothing is collectable by then. It also sets a
 * rewarded video reminder when its config asks for one.
 */
using System;
using Fenlera;
using UnityEngine;

using DavinciConnector;

[RequireComponent(typeof(NotificationScheduler))]
public class WBNotificationScheduler : MonoBehaviour {
	NotificationScheduler _notificationScheduler;

	void Awake() {
		_notificationScheduler = GetComponent<NotificationScheduler>();
	}
		
	void OnApplicationPause(bool pause) {
		// Only the transition into pause schedules; resuming does nothing.
		if (pause) {
			Debug.Log("App paused, schedule notifications");
			ScheduleNotifications();
		}
	}

	void OnApplicationQuit() {
		Debug.Log("App quit, schedule notifications");
		ScheduleNotifications();
	}

	void ScheduleNotifications() {
		var challengeManager = Singleton<ChallengeManager>.Instance;
		if(challengeManager != null && challengeManager.IsChallengeEnabled){
			CampaignManager campaignManager = Singleton<CampaignManager>.Instance;
			if (campaignManager != null) {
                // DateTime.Today is local midnight, so this is 10:00 local time on the next day,
                // whatever the pause time.
                var triggerTime = DateTime.Today.AddDays(1).AddHours(10);
                if (!campaignManager.IsTimeToCollect(triggerTime)) {
                    string title = campaignManager.GetLocalizedString("notification_challenge_title", false);
                    string text = campaignManager.GetLocalizedString("notification_challenge_text", false);
                    // Each do-not-disturb bound stays null when its client property is absent, and
                    // is passed to the scheduler as is.
                    var startHours      = Spitfire.Common.GetClientProperty<int?>("doNotDisturbStartHours", null);
                    var startMinutes    = Spitfire.Common.GetClientProperty<int?>("doNotDisturbStartMinutes", null);
                    var endHours        = Spitfire.Common.GetClientProperty<int?>("doNotDisturbEndHours", null);
                    var endMinutes      = Spitfire.Common.GetClientProperty<int?>("doNotDisturbEndMinutes", null);
                    _notificationScheduler.ScheduleLocalNotification(triggerTime, title, text, 
                                                                     startHours, startMinutes, endHours, endMinutes);
                }
			}
		}

		// schedule rewardedvideo notification
		var rewardedVideoConfig = RewardedVideoConfig.GetConfig();
		if (rewardedVideoConfig.HasLocalNotification){
			var localization = Singleton<Localization>.Instance;
			var date         = rewardedVideoConfig.NotificationFireDate;
			var title        = localization.GetString("notification_rewardedvideo_title");
			var text         = localization.GetString("notification_rewardedvideo_text");
			// This reminder uses the config's own fire date and no do-not-disturb window. Both
			// reminders can be scheduled in the same call.
			_notificationScheduler.ScheduleLocalNotification(date, title, text, null, null, null, null);
		}
	}
}
