/*
 * Keeps the list of open windows and loads the scenes that contain them. openWindow allows one
 * open window per type other than none, then notifies every window and calls onOpen. closeWindow
 * removes a window and lets it tear itself down. The two loaders count in-flight loads and load a
 * scene either additively or in place of the current one. They then poll until a window of the
 * requested type registers and pass it to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowManager : StaticScript
{
	public List<Window> windows = new List<Window>();

	public static WindowManager defaultManager = null;
	private int loadingCount = 0;

	public bool isLoading
	{
		get
		{
			return loadingCount > 0;
		}
	}

	public delegate void onWindowLoadComplete<T>(T newWindow) where T : Window;

	protected override void Awake()
	{
		base.Awake();
		// The first manager to wake becomes the default; later ones do not replace it.
		if (defaultManager == null)
		{
			defaultManager = this;
		}

	}
	public void Update()
	{

	}

	public T getWindowOfType<T>() where T : Window
	{
		foreach (Window w in windows)
		{
			if (w.GetType().Equals(typeof(T))
				|| typeof(T).IsAssignableFrom(w.GetType()))
			{
				return w as T;
			}
		}
		return null;
	}

	public void openWindow(Window newWindow)
	{
		if (!hasWindow(newWindow))
		{

			if (newWindow.windowType != Window.Type.none)
			{
				// safeCloseWindow closes only the first match and returns, because closing changes
				// the list; looping removes every window of the same type.
				while (safeCloseWindow(newWindow))
				{

				}
			}

			windows.Add(newWindow);

			// The new window is already in the list, so it also receives onWindowLoaded with
			// itself.
			foreach (Window window in windows)
			{
				window.onWindowLoaded(newWindow);
			}

			newWindow.onOpen();
		}
	}
	
	public void HardLoadWindow<T>(string window, onWindowLoadComplete<T> onloaded) where T : Window
	{
		loadingCount++;
		StartCoroutine(HardLoadWindowAsync<T>(window, onloaded));
	}

	IEnumerator HardLoadWindowAsync<T>(string window, onWindowLoadComplete<T> onloaded) where T : Window
	{
		yield return new WaitForEndOfFrame();

		List<Window> all = new List<Window>();
		// Iterates a copy, because each Close removes its window from windows.
		all.AddRange(windows);

		all.ForEach(obj => obj.Close());

		Application.LoadLevel(window);

		loadingCount--;
		
		if (onloaded != null)
		{
			T test = getWindowOfType<T>();
			// Windows register in their Start, so this polls every 0.02 s until a window of type T
			// appears, and it keeps waiting if none ever does.
			while (test == null)
			{
				test = getWindowOfType<T>();
				yield return new WaitForSeconds(0.02f);
			}
			onloaded(test);
		}
	}

	public void LoadWindow<T>(string window, onWindowLoadComplete<T> onloaded) where T : Window
	{
		loadingCount++;
		StartCoroutine(LoadWindowAsync<T>(window, onloaded));
	}

	IEnumerator LoadWindowAsync<T>(string window, onWindowLoadComplete<T> onloaded) where T : Window
	{
		yield return new WaitForEndOfFrame();
		AsyncOperation async = Application.LoadLevelAdditiveAsync(window);
		yield return async;
		loadingCount--;
		if (onloaded != null)
		{
			T test = getWindowOfType<T>();
			while (test == null)
			{
				test = getWindowOfType<T>();
				yield return new WaitForSeconds(0.02f);
			}
			onloaded(test);
		}
	}

	private bool safeCloseWindow(Window newWindow)
	{
		foreach (Window window in windows)
		{
			if (window.windowType == newWindow.windowType)
			{
				closeWindow(window);
				return true;
			}
		}
		return false;
	}

	public void closeWindow(Window targetWindow)
	{
		windows.Remove(targetWindow);
		targetWindow.OnClose();
	}


	private bool hasWindow(Window newWindow)
	{
		foreach (Window window in windows)
		{
			if (window == newWindow)
			{
				return true;
			}
		}
		return false;
	}
}
