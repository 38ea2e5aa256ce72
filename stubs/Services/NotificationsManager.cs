// Stands in for the local-notifications plug-in: only its on/off state, kept in PlayerPrefs.
using UnityEngine;

public static class NotificationsManager
{
	private const string NOTIFICATIONS_ON_KEY = "NotificationsManager::notifications_on";

	public static bool are_notifications_on()
	{
		return PlayerPrefs.GetInt(NOTIFICATIONS_ON_KEY, 1) == 1;
	}

	public static void toggle_notifications()
	{
		PlayerPrefs.SetInt(NOTIFICATIONS_ON_KEY, are_notifications_on() ? 0 : 1);
	}
}
