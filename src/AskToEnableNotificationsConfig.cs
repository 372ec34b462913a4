/*
 * Decides whether to show the enable-notifications prompt from the "AskToEnableNotifications"
 * client property: the popup must be enabled with its conditions met, and an optional retry
 * setting further gates it by time.
 */
using System;
using Fenlera;

[Serializable]
public class AskToEnableNotificationsConfig {

	public EnableConfig Popup;
    	public RetryConfig RetryTime;

    	public bool ShouldShowPopup() {
		if (Popup != null && Popup.IsEnabledAndHasMetConditions) {
		    if (RetryTime != null) {
			return RetryTime.IsTimeToRetry();
		    }
		    return true;
		}
		return false;
    	}

    	public void ScheduleNextTimeToRetry() {
		if (RetryTime != null) {
		    RetryTime.ScheduleNextRetryTime();
		}
    	}

	public static AskToEnableNotificationsConfig GetConfig() {
		return Spitfire.Common.GetClientProperty("AskToEnableNotifications", new AskToEnableNotificationsConfig());
    	}
}
