using System;
using UnityEngine;

namespace Fenlera
{
	/// <summary>
	/// Schedules local notifications with the device. A notification that would fire inside the
	/// optional do-not-disturb hours is moved to the end of them.
	/// </summary>
	public class NotificationScheduler : MonoBehaviour
	{
		private const string NotificationClass = "com.fenlera.notifications.LocalNotification";

		public void ScheduleLocalNotification(DateTime fireDate, string title, string text, int? doNotDisturbStartHours = null, int? doNotDisturbStartMinutes = null, int? doNotDisturbEndHours = null, int? doNotDisturbEndMinutes = null)
		{
			if (doNotDisturbStartHours.HasValue && doNotDisturbEndHours.HasValue)
			{
				fireDate = OutsideDoNotDisturb(fireDate,
					new TimeSpan(doNotDisturbStartHours.Value, doNotDisturbStartMinutes ?? 0, 0),
					new TimeSpan(doNotDisturbEndHours.Value, doNotDisturbEndMinutes ?? 0, 0));
			}
			long delayMs = (long)Math.Max(0, (fireDate - DateTime.Now).TotalMilliseconds);
			using (AndroidJavaClass notifications = new AndroidJavaClass(NotificationClass))
			{
				notifications.CallStatic("scheduleNotification", delayMs, title, text);
			}
			Debug.Log("Local notification scheduled for " + fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + title);
		}

		/// <summary>
		/// The do-not-disturb window runs from start to end, past midnight when end is earlier.
		/// </summary>
		public static DateTime OutsideDoNotDisturb(DateTime fireDate, TimeSpan start, TimeSpan end)
		{
			TimeSpan time = fireDate.TimeOfDay;
			bool overnight = end < start;
			bool inside = overnight ? (time >= start || time < end) : (time >= start && time < end);
			if (!inside)
			{
				return fireDate;
			}
			DateTime endDate = fireDate.Date + end;
			return endDate < fireDate ? endDate.AddDays(1) : endDate;
		}
	}
}
