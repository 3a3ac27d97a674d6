/*
 * Singleton that connects remote actions, settings updates and new-session events to handlers,
 * grants gold or crystal from remote actions, and runs the save-then-quit flow. The instance comes
 * from ResourceScriptManager in the static constructor, and Awake subscribes the handlers. Gold
 * and crystal payloads are parsed as integers, submitted as commands to the client's user data and
 * announced with a notification. Quitting processes save storage, then shows an overlay carrying a
 * request, and quits once that request succeeds or the player confirms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Client;
using Client.Data;

public class GameManager : StaticScript
{
	
	public static readonly GameManager instance;

	private AndroidJavaClass pluginClass;
	
	
	public bool isBeta = false;

	static GameManager()
	{
		// Runs once, on first access to the type, passing Application.isPlaying to the lookup.
		instance = ResourceScriptManager.GetInstance<GameManager>(Application.isPlaying);
	}

	protected override void Awake()
	{
		base.Awake();
		Init();
	}

	private void Init()
	{
		// Init runs from Awake; OnGameSettingsUpdated is also called directly so current settings
		// apply without waiting for an update event.
		RemoteActionManager.onRemoteAction += OnRemoteAction;
		
		GameSettings.gameSettingsUpdated += OnGameSettingsUpdated;
		OnGameSettingsUpdated();
		
		SessionHandler.onNewSession += HandleonNewSession;
	}
	
	private void HandleonNewSession()
	{
	}
	
	public void CheckForReview()
	{
		// GetInventory is called only when the "hasReviewed" pref is still 0 (its default when
		// absent), on Android, with a plugin class set.
		if(PlayerPrefs.GetInt("hasReviewed", 0) == 0)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				if(pluginClass != null)
				{
					pluginClass.CallStatic("GetInventory");
				}
			}
		}
	}

	private void OnRemoteAction(RemoteAction action)
	{
		// Types not listed are ignored; "web" and both chartboost types also do nothing.
		switch(action.type)
		{
			case "web":
				break;

			case "gold":
				int gold = 0;
				// A payload of "250" grants 250; a non-numeric payload such as "abc" fails
				// TryParse, so nothing is submitted or shown.
				bool goldSuccess = int.TryParse(action.payload, out gold);

				if(goldSuccess)
				{
					CollectGoldCommand goldCommand = new CollectGoldCommand();
					goldCommand.amount = gold;
					// For payload "250" this reads "Gained 250 from gold:250".
					goldCommand.log = "Gained "+gold+" from "+action.type + ":" + action.payload;

					ClientManager.client.userData.SubmitCommand(goldCommand);

					GameNotification note = new GameNotification();
					note.type = GameNotification.Type.Gold;
					note.message = "Gained " + gold + " Gold!";

					GameNotificationManager.instance.AddNotification(note);
				}
				break;

			case "crystal":
				int crystal = 0;
				bool crystalSuccess = int.TryParse(action.payload, out crystal);

				if(crystalSuccess)
				{
					// Unlike the gold branch, no log text is set on this command.
					CollectCrystalCommand command = new CollectCrystalCommand();
					command.amount = crystal;

					ClientManager.client.userData.SubmitCommand(command);

					GameNotification note = new GameNotification();
					note.type = GameNotification.Type.Crystal;
					note.message = "Gained " + crystal + " Crystal!";

					GameNotificationManager.instance.AddNotification(note);
				}
				break;

			case "chartboost":
				break;

			case "chartboostinter":
				break;

			case "external":
				// The payload itself is the URL opened.
				Application.OpenURL(action.payload);
				break;
		}
	}
	
	private void OnGameSettingsUpdated()
	{
		
	}

	public void QuitGame()
	{
		// One default FreezerRequest goes to the overlay, which reports back through
		// HandlePingComplete.
		List<FreezerRequest> freezerRequests = new List<FreezerRequest>{new FreezerRequest()};
		// Storage is processed before the overlay sends its request.
		ClientManager.client.userData.ProcessSaveStorage();
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams{message = "Closing Game", requests = freezerRequests, showBackground = true, resolveFunc = HandlePingComplete});
	}

	private void HandlePingComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
		{
			Application.Quit();
		}
		else
		{
			// YES quits anyway; NO has no function attached, so the game stays open.
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{title = "OOPS", message = "Could not save your data to the server. Quit anyway?", but1Text = "YES", but1Func = delegate()
			{
				Application.Quit();
			}, but2Text = "NO"});
		}
	}
}
