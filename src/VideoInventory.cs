/*
 * Keeps a shared static list of video providers that currently report a video ready, and plays
 * videos from it. CheckForInventory resets that list and asks each provider with positive priority
 * to check. Synchronous providers add themselves through AddToCurrentInventory, while Flurry and
 * Tapjoy results arrive later through the handler events wired in the static constructor. Each
 * change is announced through onInventoryUpdated, which receives the list itself rather than a
 * copy. A successful play records currentActiveVideo, whose start and finish events send tracking
 * items and start a fresh inventory check for that provider.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoInventory {

	/// <summary>
	/// Providers kept by the last CheckForInventory. The Flurry and Tapjoy handlers search this
	/// list to find which provider an asynchronous result belongs to.
	/// </summary>
	public static List<VideoProvider> allCurrentProviders = new List<VideoProvider>();
	private static List<VideoProvider> currentInventoryCheckResults = new List<VideoProvider>();

	/// <summary>
	/// Set by a successful play; the start, finish and tracking handlers all act on it.
	/// </summary>
	private static VideoProvider currentActiveVideo;

	public static event System.Action<List<VideoProvider>> onInventoryUpdated;

	public static string debugStr = "VIDEO INVENTORY DEBUG";

	static VideoInventory()
	{
		AdColonyHandler.onVideoStarted += HandleonVideoStarted;
		AdColonyHandler.onVideoFinished += HandleonVideoCompleted;

		FlurryHandler.adAvailableForSpace += HandleFlurryHandleradAvailableForSpace;
		FlurryHandler.adNotAvailableForSpace += HandleFlurryHandleradNotAvailableForSpace;
		FlurryHandler.onVideoCompleted += HandleonVideoCompleted;

		VungleHandler.onVideoStarted += HandleonVideoStarted;
		VungleHandler.onVideoFinished += HandleonVideoCompleted;

		TapjoyHandler.onVideoAvailable += HandleTapjoyonVideoAvailable;
		TapjoyHandler.onVideoNotAvailable += HandleTapjoyonVideoNotAvailable;
		TapjoyHandler.onVideoStarted += HandleonVideoStarted;
		TapjoyHandler.onVideoFinished += HandleonVideoCompleted;
	}

	private static void HandleonVideoStarted()
	{
		debugStr += "\nHandleonVideoStarted";
		TrackVideoStart();
	}

	private static void HandleonVideoCompleted()
	{
		debugStr += "\nHandleonVideoCompleted";
		// Flurry providers are not removed when played, so they are removed here on completion
		// before being checked again.
		if(currentActiveVideo is FlurryVideoProvider)
		{
			currentInventoryCheckResults.Remove(currentActiveVideo);
		}
		TrackVideoEnd();
		// Passing true makes synchronous providers announce their own result; for Flurry and
		// Tapjoy the check only sends a request, and the answer comes back through the handlers
		// below.
		currentActiveVideo.CheckInventory(true);
	}

	private static void TrackVideoStart()
	{
		if(currentActiveVideo != null)
		{
			IxveroItem ixveRoItem = new IxveroItem();
			if(GameSettings.instance.definition.GetIxveroItem(ref ixveRoItem, "WatchVideoStart"))
			{
				// Strips the suffix from the type name, so AdColonyVideoProvider is tracked as
				// "AdColony".
				ixveRoItem.stringParamOne= currentActiveVideo.GetType().Name.Substring(0, currentActiveVideo.GetType().Name.IndexOf("VideoProvider"));
				ixveRoItem.stringParamTwo = currentActiveVideo.location;
				Ixvero.Track(ixveRoItem);
			}
		}
	}

	private static void TrackVideoEnd()
	{
		if(currentActiveVideo != null)
		{
			IxveroItem ixveRoItem = new IxveroItem();
			if(GameSettings.instance.definition.GetIxveroItem(ref ixveRoItem, "WatchVideoEnd"))
			{
				ixveRoItem.stringParamOne= currentActiveVideo.GetType().Name.Substring(0, currentActiveVideo.GetType().Name.IndexOf("VideoProvider"));
				ixveRoItem.stringParamTwo = currentActiveVideo.location;
				Ixvero.Track(ixveRoItem);
			}
		}
	}

	private static void HandleFlurryHandleradAvailableForSpace()
	{
		debugStr += "\nHandleFlurryHandleradAvailableForSpace";
		// Only the first Flurry provider in allCurrentProviders gets the fetch, and the update
		// fires only if that provider was not already listed.
		foreach(VideoProvider provider in allCurrentProviders)
		{
			if(provider is FlurryVideoProvider)
			{
				FlurryHandler.FetchAd(((provider as FlurryVideoProvider)).videoType);

				if(!currentInventoryCheckResults.Contains(provider))
				{
					currentInventoryCheckResults.Add(provider);
					FireInventoryCheckUpdate();
				}
				break;
			}
		}
	}

	private static void HandleFlurryHandleradNotAvailableForSpace()
	{
		debugStr += "\nHandleFlurryHandleradNotAvailableForSpace";
		// Nothing is removed; listeners simply receive the current list again.
		FireInventoryCheckUpdate();
	}

	private static void HandleTapjoyonVideoAvailable()
	{
		debugStr += "\nHandleTapjoyonVideoAvailable";
		foreach(VideoProvider provider in allCurrentProviders)
		{
			if(provider is TapjoyVideoProvider)
			{
				if(!currentInventoryCheckResults.Contains(provider))
				{
					currentInventoryCheckResults.Add(provider);
					FireInventoryCheckUpdate();
				}
				break;
			}
		}
	}

	private static void HandleTapjoyonVideoNotAvailable()
	{
		debugStr += "\nHandleTapjoyonVideoNotAvailable";
		FireInventoryCheckUpdate();
	}


	public static void CheckForInventory(List<VideoProvider> allProviders)
	{
		debugStr += "\nCheckForInventory - allProviders.Count:" + allProviders.Count;
		// Providers with a priority of zero or below are dropped before any check.
		allCurrentProviders = allProviders.FindAll(p => p.priority > 0);

		debugStr += "\nCheckForInventory - allCurrentProviders.Count:" + allCurrentProviders.Count;

		currentInventoryCheckResults.Clear();
		foreach(VideoProvider provider in allCurrentProviders)
		{
			// isFire is false so that a single update fires after the loop instead of one per
			// provider.
			provider.CheckInventory(false);
		}
		FireInventoryCheckUpdate();
	}

	public static void FireInventoryCheckUpdate()
	{
		debugStr += "\nFireInventoryCheckUpdate";
		if(onInventoryUpdated != null)
		{
			onInventoryUpdated(currentInventoryCheckResults);
		}
	}

	public static bool PlayProvider(VideoProvider provider)
	{
		debugStr += "\nPlayProvider(" + provider.GetType().Name + ")";
		bool playResult = provider.Play();
		if(playResult)
		{
			currentActiveVideo = provider;
			//Remove if it works
			if(!(provider is FlurryVideoProvider))
			{
				// Flurry providers stay listed after playing; HandleonVideoCompleted removes them
				// when the video ends.
				currentInventoryCheckResults.Remove(provider);
			}
		}
		return playResult;
	}

	public static bool PlayAvailableVideo()
	{
		debugStr += "\nPlayAvailableVideo";
		foreach(VideoProvider provider in currentInventoryCheckResults)
		{
			bool result = provider.Play();

			if(result)
			{
				currentActiveVideo = provider;
				// Returning straight after Remove stops the foreach from continuing over the
				// changed list. The first provider in priority order that plays successfully wins.
				currentInventoryCheckResults.Remove(provider);
				return true;
			}
		}

		return false;
	}

	public static void AddToCurrentInventory(VideoProvider provider)
	{
		debugStr += "\nAddToCurrentInventory(" + provider.GetType().Name + ")";
		if (!currentInventoryCheckResults.Contains(provider))
		{
			currentInventoryCheckResults.Add(provider);
		}

		// Runs a Fisher–Yates shuffle, then sorts by descending priority. Higher priorities come
		// first, and providers of equal priority end up in no fixed order, e.g. two priority-5
		// providers may swap places between calls.
		System.Random rand = new System.Random();
		int n = currentInventoryCheckResults.Count;
		while (n > 1)
		{
			n--;
			int k = rand.Next(n + 1);
			VideoProvider value = currentInventoryCheckResults[k];
			currentInventoryCheckResults[k] = currentInventoryCheckResults[n];
			currentInventoryCheckResults[n] = value;
		}

		currentInventoryCheckResults.Sort(delegate(VideoProvider s1, VideoProvider s2) {
			if (s1.priority > s2.priority) return -1;
			else if (s1.priority < s2.priority) return 1;
			else return 0;
		});
	}

	public static bool HasVideos()
	{
		return (currentInventoryCheckResults.Count>0);
	}

}
