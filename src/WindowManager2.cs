/*
 * Runs stacked UI windows for each manager type through one coroutine that drains a queue of open
 * and close actions. Opening loads a prefab from Resources/UI named after the window type, waits
 * until currentWindow is assigned (SetWindow does this), opens it and adds it to currentWindows.
 * Closing runs the window's Close coroutine, gives focus back to the top remaining window and
 * destroys the closed one. The state field gates callers: OpenWindow acts only when the manager is
 * EMPTY or IDLE, and QueueWindow defers to onEmptyQueue, which releases one action per finished
 * close. Opening in any manager takes focus from the windows of every manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using UnityEngine;

public class WindowManager2 : MonoBehaviour
{
	public static WindowManager2 currentManager;
	
	public event Action OnWindowOpen;
	public event Action OnAllWindowsClosed;
	
    public Window2 currentWindow;
	
	private Window2 previousWindow;
	
	private string managerName = string.Empty;
	
	private WindowManagerState state = WindowManagerState.EMPTY;
	
	/// <summary>
	/// Deferred opens; each processed close moves one of them into actionQueue.
	/// </summary>
	private Queue<WindowAction> onEmptyQueue = new Queue<WindowAction>();
	private Queue<WindowAction> actionQueue = new Queue<WindowAction>();
	public Stack<WindowAction> history = new Stack<WindowAction>();
	
	/// <summary>
	/// Counts open windows that have a scrolling or auxiliary camera; it goes up on such an open
	/// and down on such a close.
	/// </summary>
	private int currentLayerId = 0;
	
	private List<Window2> currentWindows = new List<Window2>();
	public bool isUnloading = false;
	
	private static Dictionary<string, WindowManager2> managers = new Dictionary<string, WindowManager2>();
	
	public WindowManagerType type { get; private set; }

	public static WindowManager2 GetInstance()
	{
		return GetInstance(WindowManagerType.CORE);
	}

	public static WindowManager2 GetInstance(WindowManagerType managerType)
	{
		return GetInstance(managerType, 1);
	}

	public static WindowManager2 GetInstance(WindowManagerType managerType, float overrideZ)
	{
		var key = managerType.ToString();
		if (!managers.ContainsKey(key))
		{
			var go = new GameObject("WindowManager2_" + key);
			
			var pos = go.transform.localPosition;
			// With the default overrideZ of 1, managers are spaced by creation order: the third
			// one created gets z = -4. A zero or negative overrideZ is used as z directly.
			if (overrideZ > 0)
			{
				pos.z = -managers.Count * 2;
			}
			else
			{
				pos.z = overrideZ;
			}
			go.transform.localPosition = pos;

			var manager = go.AddComponent<WindowManager2>();
			manager.managerName = key;
			manager.type = managerType;
			managers.Add(key, manager);
		}
		return managers[key];
	}

	public void OnDestroy()
	{
		managers.Remove(managerName);
	}
	
    public void SetWindow(Window2 window)
    {
        this.currentWindow = window;
    }
	
	public void QueueWindow<T>()
	{
		QueueWindow<T>(null);
	}
	
	public void QueueWindow<T>(Window2Params parameters)
	{
		var scene = typeof(T).Name;
		
		var action = new WindowAction
		{
			scene = scene,
			parameters = parameters
		};
		
		var commitNow = true;
		
		// Deferred while the manager is busy, or when a window of the same type is already
		// current.
		if (state != WindowManagerState.EMPTY && state != WindowManagerState.IDLE)
		{
			commitNow = false;
		}
		else if (currentWindow != null && currentWindow.name == scene)
		{
			commitNow = false;
		}
		
		if (commitNow)
		{
			actionQueue.Enqueue(action);
			StartProcessActions();
		}
		else
		{
			onEmptyQueue.Enqueue(action);
		}
	}
	
	public T FindWindow<T>() where T : Window2
	{
		foreach (var w in currentWindows)
		{
			if (w.GetType() == typeof(T))
			{
				return w as T;
			}
		}
		return null;
	}

	public void OpenWindow<T>()
	{
		OpenWindow<T>((Window2Params)null);
	}
	
	public void OpenWindow<T>(Window2Params parameters)
	{
		var scene = typeof(T).Name;
		if (state == WindowManagerState.EMPTY || state == WindowManagerState.IDLE)
		{
			// Reopening the current window type does nothing, and calls made while busy are
			// dropped.
			if (currentWindow != null && currentWindow.name == scene)
			{
				return;
			}

			if (currentWindow != null)
			{
				var closeAction = new WindowAction
				{
					type = WindowActionType.CLOSE,
					window = currentWindow
				};
				actionQueue.Enqueue(closeAction);
			}

			var action = new WindowAction
			{
				scene = scene,
				parameters = parameters
			};
			actionQueue.Enqueue(action);

			StartProcessActions();
		}
	}
	
	public void OpenWindowOverlay<T>()
	{
		OpenWindowOverlay<T>((Window2Params)null);
	}
	
	public void OpenWindowOverlay<T>(Window2Params parameters)
	{
		var scene = typeof(T).Name;
		
		var action = new WindowAction
		{
			scene = scene,
			parameters = parameters
		};
		actionQueue.Enqueue(action);
		// Always queued; if a run is already going, its loop picks this action up because it keeps
		// dequeuing until actionQueue is empty.
		if (state == WindowManagerState.EMPTY || state == WindowManagerState.IDLE)
		{
			StartProcessActions();
		}
	}

	public bool OpenPrevious()
	{
		return OpenPrevious(null);
	}

	public bool OpenPrevious(Window2Params newParams)
	{
		if (state == WindowManagerState.EMPTY || state == WindowManagerState.IDLE)
		{
			if (currentWindow != null)
			{
				CloseWindow(currentWindow, false);
				// The first pop drops the current window's entry, and the second takes the one
				// below it, which is pushed again when it reopens because isAddToHistory is set.
				history.Pop();
				
				if (history.Count > 0)
				{
					var last = history.Pop();
					if (newParams != null)
					{
						last.parameters = newParams;
					}
					last.isAddToHistory = true;
					actionQueue.Enqueue(last);
					StartProcessActions();
					return true;
				}
				else
				{
					// With no history left, the scene named MainMenu is opened and false is
					// returned.
					var action = new WindowAction
					{
						scene = "MainMenu"
					};
					actionQueue.Enqueue(action);
					StartProcessActions();
				}
			}
		}
		return false;
	}

	private void StartProcessActions()
	{
		// Only one ProcessActions coroutine runs at a time; new actions join its queue.
		if (isRunning)
		{
			return;
		}

		SetState(WindowManagerState.PREPPING);
		StartCoroutine(ProcessActions());
	}

	bool isRunning = false;
	private IEnumerator ProcessActions()
	{
		isRunning = true;
		while (actionQueue.Count > 0)
		{
			var currentAction = actionQueue.Dequeue();

			switch (currentAction.type)
			{
				case WindowActionType.CLOSE:
				{
					// Removed before Close runs, so the focus and empty checks below see the
					// remaining windows only.
					currentWindows.Remove(currentAction.window);

					SetState(WindowManagerState.CLOSING);

					yield return StartCoroutine(currentAction.window.Close());

					previousWindow = currentAction.window;
					if (previousWindow.uiScrollingCamera != null || previousWindow.auxiliaryCameras.Count > 0)
					{
						currentLayerId--;
					}

					currentWindow = null;
					//  dispatch new queued windows
					if (onEmptyQueue.Count > 0)
					{
						// Only one deferred action is released per close.
						actionQueue.Enqueue(onEmptyQueue.Dequeue());
					}
					
					//reset to previous window
					if (currentWindows.Count > 0)
					{
						currentWindow = currentWindows[currentWindows.Count-1];
						currentWindow.GainFocus();
						SetState(WindowManagerState.IDLE);
					}
					else
					{
						SetState(WindowManagerState.EMPTY);
					}

					previousWindow.FinaliseDestroy();
					previousWindow = null;

					// Fires only when nothing is queued and no window remains, so a close followed
					// by a queued open does not trigger it.
					if (actionQueue.Count == 0 && currentWindows.Count == 0 && OnAllWindowsClosed != null)
					{
						OnAllWindowsClosed();
					}
					// One-shot flag: assets are unloaded after the next close, and the flag is
					// then cleared.
					if (isUnloading)
					{
						isUnloading = false;
                        Resources.UnloadUnusedAssets();
					}
				}
				break;
				case WindowActionType.OPEN:
				{
					if (currentAction.isAddToHistory)
					{
						history.Push(currentAction);
					}

					// Every manager's windows lose focus, not only this manager's.
					foreach (var entry in managers)
					{
						entry.Value.LoseFocus();
					}
					yield return StartCoroutine(LoadWindow(currentAction));

					if (previousWindow != null)
					{
						previousWindow.FinaliseDestroy();
					}
					currentWindow.ShowWindow();
					currentWindow.GainFocus();
					// currentWindow is not in the list yet, so only the older windows on the
					// current layer get LoseFocus2.
					currentWindows.ForEach(win =>
					{
						if (currentLayerId == win.myLayerId)
						{
							win.LoseFocus2();
						}
					});
					if (currentWindow.uiScrollingCamera != null || currentWindow.auxiliaryCameras.Count > 0)
					{
						currentLayerId++;
					}
					currentWindows.Add(currentWindow);

					if (OnWindowOpen != null)
					{
						OnWindowOpen();
					}
				}
				break;
			}
		}
		isRunning = false;
	}

	/// <summary>
	/// Forces the remove window. Useful in exceptional circumstances. Use with caution.
	/// </summary>
	/// <param name="doomedWindow">Window.</param>
	public void ForceRemoveWindow(Window2 doomedWindow)
	{
		//reset to previous window
		for (int i = currentWindows.Count - 1; i >= 0; i--)
		{
			var window = currentWindows[i];
			if (doomedWindow.myLayerId == window.myLayerId && window != doomedWindow)
			{
				window.GainFocus();
				break;
			}
		}

		if (doomedWindow.uiScrollingCamera != null || doomedWindow.auxiliaryCameras.Count > 0)
		{
			currentLayerId--;
		}
		currentWindows.Remove(doomedWindow);
		doomedWindow.FinaliseDestroy();
	}

	public Window2 GetPreviousWindow()
	{
		if (currentWindows.Count > 1)
		{
            return currentWindows[currentWindows.Count - 2];
		}	
		return null;
	}

	public bool IsGoingToEmpty()
	{
		return currentWindows.Count == 1 && actionQueue.Count == 0;
	}
	
	public void LoseFocus()
	{
		currentWindows.ForEach(win =>
		{
			win.LoseFocus1();
		});
	}
	
	public void GainFocus()
	{
		if (currentWindow != null)
		{
			currentWindow.GainFocus();
		}
	}

	private IEnumerator LoadWindow(WindowAction action)
	{
		SetState(WindowManagerState.LOADING);
		
		// Set before instantiating so the new window can find this manager and assign
		// currentWindow, which ends the wait below.
		currentManager = this;
		currentWindow = null;

		Debugger.Clear();
		Debugger.Log("START RESLOAD");
		Instantiate(Resources.Load("UI/" + action.scene));

		while (currentWindow == null)
		{
			yield return null;
		}
		Debugger.Log("END RESLOAD");

		SetState(WindowManagerState.OPENING);

		currentWindow.transform.parent = transform;
		var pos = currentWindow.transform.localPosition;
		// The count is taken before the new window is added: 0 open windows gives z = 1, one gives
		// -1, two give -3.
		pos.z = -1 - (currentWindows.Count - 1) * 2;
		currentWindow.transform.localPosition = pos;

		while (!currentWindow.hasStarted)
		{
			yield return null;
		}

		yield return StartCoroutine(currentWindow.Open(action.parameters, currentLayerId));
		
		SetState(WindowManagerState.IDLE);
	}

	public void CloseWindow()
	{
		if (currentWindow != null)
		{
			CloseWindow(currentWindow, true);
		}
	}

	public void CloseWindow(Window2 window)
	{
		CloseWindow(window, true);
	}

	private void CloseWindow(Window2 window, bool isAutoStart)
	{
		// Time scale is reset when closing the last open window, judged at request time.
		if (currentWindows.Count == 1)
		{
			Time.timeScale = 1;
		}
		var action = new WindowAction
		{
			type = WindowActionType.CLOSE,
			window = window
		};

		actionQueue.Enqueue(action);

		if (isAutoStart)
		{
			StartProcessActions();
		}
	}


	public void CloseAllWindows()
	{
		// Closes are queued from the top window down, and processing starts once at the end.
		for (var i = currentWindows.Count-1; i >= 0; i--)
		{
			CloseWindow(currentWindows[i], false);
		}

		if (!isRunning)
		{
			StartProcessActions();
		}
	}

	public void OpenUserProfile(string username)
	{
		var requests = new List<FreezerRequest>();
        requests.Add(new GetUserProfileRequest(username));
		
        // The request and HandleFetchComplete are handed to a TinyMessageMenu overlay that shows
        // "Loading".
        OpenWindowOverlay<TinyMessageMenu>(
			new TinyMessageMenuParams
			{
				message = "Loading",
				requests = requests,
				resolveFunc = HandleFetchComplete
			}
		);
	}

	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			var userProfile = new UserProfile();
			// The targetUser field is read into the profile, which then opens in an overlay; on
			// failure the message is shown in an alert.
			json.Get("targetUser", ref userProfile);
			
			OpenWindowOverlay <UserProfileMenu>(
				new UserProfileMenuParams
				{
					userProfile = userProfile
				}
			);
		}
		else
		{
			OpenWindowOverlay<AlertMenu>(
				new AlertMenuParams
				{
					title = "OOPS",
					message = message,
					but1Text = "OK"
				}
			);
		}
	}

	private void SetState(WindowManagerState state)
	{
		this.state = state;
	}

	public WindowManagerState GetState()
	{
		return state;
	}

	public void ShowDefenceLimitReached(Client.Data.Codex.PlaceableInfo info)
	{
		string unitType = info.category.ToString();
		// The category name is lowercased in the message, and Units is shown as "troops".
		if (info.category == Client.Data.Codex.PlaceableInfo.Category.Units)
		{
			unitType = "Troops";
		}
		
		OpenWindowOverlay<AlertMenu>(
			new AlertMenuParams
			{
				title = "OOPS",
				message = "You have reached the limit of " + unitType.ToLower() + " you can deploy for defending this mine!",
				but1Text = "OK" 
			}
		);
	}

	public void OpenChat()
	{
		// The chat opens on the CORE manager, not necessarily on this one; other accounts see the
		// registration window, and chat opens after it closes only if the account has become full.
		if(ClientManager.client.isFullAccount)
		{
			WindowManager2.GetInstance().OpenWindow<ChatMenu>();
		}
		else
		{
			WindowManager2.GetInstance().OpenWindow<RegisterFullMenu>(
			new Window2Params
			{
				closeFunc = () =>
				{
					if (ClientManager.client.isFullAccount)
					{
						GetInstance().OpenWindow<ChatMenu>();
					}
				}
			}
			);
		}
	}

    public void LoadAllianceInfoByName(string name)
    {
        var requests = new List<FreezerRequest>();
        requests.Add(new GetAllianceRequest(name));

        OpenWindowOverlay<TinyMessageMenu>(
            new TinyMessageMenuParams
            {
                message = "Loading",
                requests = requests,
                resolveFunc = HandleLoadAllianceComplete
            }
        );
    }

    private void HandleLoadAllianceComplete(JSONWrapper json, bool success, string message)
    {
        if (success)
        {
            Client.Data.Codex.Alliance alliance = new Client.Data.Codex.Alliance();
            // The alliance field is read into the object and shown in a GuildInfoMenu overlay on
            // the CORE manager.
            json.Get("alliance", ref alliance);

            OpenAllianceInfo(alliance);
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(
                    new AlertMenuParams
                    {
                        title = "UH OH!",
                        message = message,
                        but1Text = "OK"
                    }
                );
        }
    }

    public void OpenAllianceInfo(Client.Data.Codex.Alliance alliance)
    {
        GetInstance().OpenWindowOverlay<GuildInfoMenu>(new GuildInfoMenuParams
        {
            alliance = alliance
        });
    }

    public List<Window2> GetCurrentWindows()
    {
        // The live list is returned, not a copy, so changes made by the caller affect this
        // manager.
        return currentWindows;
    }
}
