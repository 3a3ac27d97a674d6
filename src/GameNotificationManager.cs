/*
 * Global queue that hands game notifications to subscribers of onNewNotification one at a time.
 * AddNotification drops input while the client is not logged in, enqueues it otherwise, and calls
 * CheckForNotifications. That call starts the ProcessNotifications coroutine only while the
 * manager is active and the coroutine is not already running. The coroutine dequeues one
 * notification every 0.3 seconds until the queue is empty or nobody is subscribed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class GameNotificationManager : StaticScript
{
	public static readonly GameNotificationManager instance;
	private Queue<GameNotification> notificationQueue = new Queue<GameNotification>();
	private bool isActive;
	private bool isProcessing;
	public event Action<GameNotification> onNewNotification;

	/// <summary>
	/// Static constructor creates the host GameObject on first use of the type and keeps it alive
	/// across scene loads.
	/// </summary>
	static GameNotificationManager()
	{
		GameObject go = new GameObject("GameNotificationManager");
		DontDestroyOnLoad(instance = go.AddComponent<GameNotificationManager>());
	}
		
	public void AddNotification(GameNotification gameNotification)
	{
		if (!ClientManager.client.isLoggedIn) {
			return;
		}
		notificationQueue.Enqueue(gameNotification);
		CheckForNotifications();
	}
		
	public void CheckForNotifications()
	{
		if (isActive && !isProcessing)
			StartCoroutine("ProcessNotifications");
	}
		
	private IEnumerator ProcessNotifications()
	{
		isProcessing = true;
		while (notificationQueue.Count > 0)
		{
			if (onNewNotification != null)
			{
				onNewNotification(notificationQueue.Dequeue());
				yield return new WaitForSeconds(0.3f);
			}
			else
			{
				// With no subscriber, the remaining notifications stay queued until a later
				// Activate or AddNotification starts the coroutine again.
				break;
			}
		}
		isProcessing = false;
	}
		
	public void Activate()
	{
		isActive = true;
		CheckForNotifications();
	}
		
	public void Deactivate()
	{
		isActive = false;
		// Stopping by name works because the coroutine was started by name. isProcessing is reset
		// here because the stopped coroutine never reaches its own reset.
		StopCoroutine("ProcessNotifications");
		isProcessing = false;
	}
}
