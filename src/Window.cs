/*
 * Base window that registers itself with a WindowManager on Start, creating a default manager if
 * none exists. On close, it destroys its GameObject and can optionally unload unused assets. Its
 * windowType makes the manager close other open windows of the same type; the type none opts out
 * of this.
 */
using UnityEngine;
public class Window : MonoBehaviour
{

	public enum Type
	{
		normal,
		game,
		ui,
		message,
		none
	}

	public Type windowType = Type.none;
	public bool forceAssetUnloadOnClose = false;

	public WindowManager myManager
	{
		get
		{
			if (WindowManager.defaultManager == null)
			{
				WindowManager.defaultManager =
					new GameObject("DefaultWindowManager")
						.AddComponent<WindowManager>();
			}
			return WindowManager.defaultManager;
		}
	}

	protected virtual void Start()
	{
		Open();
	}

	protected void LoadWindow<T>(string window, WindowManager.onWindowLoadComplete<T> onloaded) where T : Window
	{
		myManager.LoadWindow<T>(window, onloaded);
	}

	public virtual void onWindowLoaded(Window window)
	{

	}

	private void Open()
	{
		myManager.openWindow(this);
	}

	public void Close()
	{
		// Unity's overloaded == makes a destroyed window compare equal to null, so closing one a
		// second time does nothing.
		if(this == null)
		{
			return;
		}

		myManager.closeWindow(this);
	}

	public virtual void OnClose()
	{
		if(gameObject != null)
		{
			Destroy(gameObject);
			if(forceAssetUnloadOnClose)
			{
				Resources.UnloadUnusedAssets();
			}
		}
	}

	public virtual void onOpen()
	{
		
	}
}
