// Stands in for the local-notification plug-in (Android notifications scheduled from the game, GameSettings).
// A device stand-in: no Android here, so it writes what it would schedule with Debug.Log. The colour and the
// three flags (callers always pass true) only style the notification and are not shown.
using UnityEngine;

public static class Notifications
{
	public static void ScheduleLocalNotificationAndroid(int id, int delayMinutes, string title, string text, Color32 color, bool flag1, bool flag2, bool flag3)
	{
		Debug.Log("Notification #" + id + " in " + delayMinutes + " min: " + title + " - " + text);
	}
}
