/*
 * Keeps a static in-memory list of pending notifications, each with a string id, message, optional
 * JSON payload and fire time. Update raises OnNotification once an entry's time has passed.
 * AddLocalNotification and CancelLocalNotification work separately, scheduling and cancelling
 * notifications through EtceteraAndroid by integer id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocalNotifications : StaticScript
{
	private static LocalNotifications instance;
	private class NotificationInfo {
		public string id;
		public string messageBody;
		public JSONWrapper payload;
		public DateTime fireTime;
	}
	
	
	public static event Action<string, string, JSONWrapper> OnNotification;
	
	public static void Init()
	{
		if(instance != null) { return; }
		instance = new GameObject("LocalNotifications").AddComponent<LocalNotifications>();
	}
	/// <summary>
	/// The list is static, so entries outlive the component and are shared across the class.
	/// </summary>
	static List<NotificationInfo> notifications = new List<NotificationInfo>();
	void Update()
	{
		// Due entries are taken out of the list before any event fires, so each entry fires at
		// most once.
		List<NotificationInfo> readyNotifications = notifications.FindAll(obj => obj.fireTime <= System.DateTime.Now);
		foreach(var obj in readyNotifications)
		{
			notifications.Remove(obj);
		}
		foreach(var obj in readyNotifications)
		{
			// Entries more than a minute overdue by local time are discarded silently: one due 30
			// seconds ago fires, but one due 90 seconds ago does not.
			if(obj.fireTime > System.DateTime.Now - TimeSpan.FromMinutes(1))
			{
				if(OnNotification != null)
					OnNotification(obj.id, obj.messageBody, obj.payload);
			}
		}
	}
	protected override void Awake ()
	{
		base.Awake ();
		OnNewSession();
	}
	
	void OnNewSession()
	{
		SyncList();
	}
	void OnEnable()
	{
		SessionHandler.onNewSession += OnNewSession;
	}
	void OnDisable ()
	{
		SessionHandler.onNewSession -= OnNewSession;
	}
	
	public enum LocalNotificationType {
		VILLAGE,
		TROOPS,
	}
	public static int AddLocalNotification(LocalNotificationType type, long time, string text) 
	{
		
		string small_icon = "small_icon";
		// CancelLocalNotification takes the returned id to cancel this scheduled notification.
		int id = EtceteraAndroid.scheduleNotification(time, "Heroes Of VelriRa", text, string.Empty, string.Empty, small_icon, "large_icon", -1);
		
		return id;
	}

	public static void CancelLocalNotification(int id) 
	{
		EtceteraAndroid.cancelNotification(id);
	}
	
	

	
	public static void AddNotification(string id, string message, DateTime time)
	{
		AddNotification(id, message, time, null);
	}
	
	public static void AddNotification(string id, string message, DateTime time, JSONWrapper payload)
	{
		// An id that is already pending is ignored, and the existing entry keeps its message,
		// payload and time.
		if(notifications.Find(obj => obj.id == id) == null)
		{
			NotificationInfo info = new NotificationInfo(); 
			info.id = id;
			info.messageBody = message;
			info.payload = payload;
			info.fireTime = time;
			notifications.Add(info);
		}
	}
	private static void SyncList()
	{
	}
	
	public static void Remove(string id)
	{
		var pResult = notifications.Find(obj => obj.id == id);
		if(pResult != null)
		{
			notifications.Remove(pResult);
		}
	}

}
