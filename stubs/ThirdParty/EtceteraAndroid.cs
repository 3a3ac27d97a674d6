// Stand-in for Prime31's Etcetera Android plug-in: alerts, web views and local notifications show nothing; alerts never answer by themselves.
using System;
using UnityEngine;

public static class EtceteraAndroid {
	static int lastNotificationId;

	public static void showAlert(string title, string message, string positiveButton) { }

	public static void showAlert(string title, string message, string positiveButton, string negativeButton) { }

	public static void showWebView(string url) { }

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode) {
		return ++lastNotificationId;
	}

	public static void cancelNotification(int notificationId) { }
}

// The native side reports a pressed alert button by calling alertButtonClicked with the button's text.
public class EtceteraAndroidManager : MonoBehaviour {
	public static event Action<string> alertButtonClickedEvent;

	public void alertButtonClicked(string positiveButton) {
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
	}
}
