// Stand-in for Prime31's Etcetera Android plug-in: alerts and web views show nothing; alerts never answer by themselves.
// Local notifications are kept as the device would keep them, one line each ("id<TAB>seconds<TAB>title<TAB>text")
// in notifications.txt beside PlayerPrefs, until cancelled; none fires.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroid {
	static string NotificationsFile { get { return Path.Combine(PlayerPrefs.Folder, "notifications.txt"); } }

	public static void showAlert(string title, string message, string positiveButton) { }

	public static void showAlert(string title, string message, string positiveButton, string negativeButton) { }

	public static void showWebView(string url) { }

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode) {
		Directory.CreateDirectory(PlayerPrefs.Folder);
		var lines = File.Exists(NotificationsFile) ? File.ReadAllLines(NotificationsFile) : new string[0];
		int id = lines.Select(l => int.Parse(l.Split('\t')[0])).DefaultIfEmpty(0).Max() + 1;
		File.AppendAllText(NotificationsFile, id + "\t" + secondsFromNow + "\t" + title + "\t" + subtitle + "\n");
		return id;
	}

	public static void cancelNotification(int notificationId) {
		if (!File.Exists(NotificationsFile)) return;
		File.WriteAllLines(NotificationsFile, File.ReadAllLines(NotificationsFile).Where(l => !l.StartsWith(notificationId + "\t")));
	}
}

// The native side reports a pressed alert button by calling alertButtonClicked with the button's text.
public class EtceteraAndroidManager : MonoBehaviour {
	public static event Action<string> alertButtonClickedEvent;

	public void alertButtonClicked(string positiveButton) {
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
	}
}
