/*
 * On-screen debug panel for VideoInventory. The left half shows the debug log; the right half
 * shows a column of buttons to play the next video, play a listed provider, or close the panel. It
 * mirrors the inventory by listening to onInventoryUpdated while enabled. An inventory check
 * requested before OnEnable is held until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoInventoryDebug : StaticScript {

	public List<VideoProvider> availableProviders = new List<VideoProvider>();

	public List<VideoProvider> queuedProviders;

	private bool hasStarted = false;

	#region Singleton
	private static VideoInventoryDebug instance = null;
	public static VideoInventoryDebug GetInstance()
	{
		if(instance == null)
		{
			GameObject gameObject = new GameObject("VideoInventoryDebug");
			instance = gameObject.AddComponent<VideoInventoryDebug>();
		}
		return instance;
	}
	#endregion Singleton

	void OnEnable()
	{
		VideoInventory.onInventoryUpdated += OnVideoInventoryUpdated;
		hasStarted = true;
		if(queuedProviders != null)
		{
			VideoInventory.CheckForInventory(queuedProviders);
		}
	}

	void OnDisable()
	{
		VideoInventory.onInventoryUpdated -= OnVideoInventoryUpdated;
	}

	private void OnVideoInventoryUpdated(List<VideoProvider> results)
	{
		// This is the list VideoInventory passes, not a copy, so the buttons follow later changes
		// to it.
		availableProviders = results;
	}

	public void DoInventoryCheck(List<VideoProvider> providers)
	{
		if(hasStarted)
		{
			VideoInventory.CheckForInventory(providers);
		}
		else
		{
			// Only the last list requested before enabling is kept.
			queuedProviders = providers;
		}
	}

	void OnGUI()
	{

		GUI.Label(new Rect(0,0, Screen.width / 2, Screen.height), VideoInventory.debugStr);

		int count = 0;
		if(GUI.Button(new Rect(Screen.width/2, count, Screen.width/2, Screen.height/6), "Play Next"))
		{
			VideoInventory.PlayAvailableVideo();
		}
		count++;

		foreach(VideoProvider provider in availableProviders)
		{
			if(GUI.Button(new Rect(Screen.width / 2, count * Screen.height / 6, Screen.width / 2, Screen.height /6 ), provider.GetType().Name + " (P:" + provider.priority))
			{
				VideoInventory.PlayProvider(provider);
			}
			count++;
		}

		// Close is pinned to row 5 whatever the provider count. Destroying the object disables it,
		// which unsubscribes in OnDisable.
		if(GUI.Button(new Rect(Screen.width / 2, 5 * Screen.height / 6, Screen.width / 2, Screen.height /6 ), "Close"))
		{
			Destroy(gameObject);
		}
	}

}
