/*
 * Hosts Ixvero coroutines and tracks the "newSession" definition each time SessionHandler starts a
 * new session.
 */
using UnityEngine;

public class IxveroIO : StaticScript {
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
		Ixvero.FindAndTrack("newSession");
	}
}
