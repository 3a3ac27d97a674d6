/*
 * Hosts GoodTracking coroutines and resends the "goodTracking" item from settings whenever
 * SessionHandler reports a new session; it unsubscribes while disabled.
 */
using UnityEngine;

public class GoodTrackingIO : StaticScript {
	private void OnEnable()
	{
		SessionHandler.Init();
		SessionHandler.onNewSession += OnFocus;
	}
	
	private void OnDisable()
	{
		SessionHandler.onNewSession -= OnFocus;
	}
	
	public void OnFocus()
	{
		GoodTrackingItem item = new GoodTrackingItem();
		if(GameSettings.instance.definition.data.Get("goodTracking", ref item))
		{
			GoodTracking.Track(item);
		}
	}
}
