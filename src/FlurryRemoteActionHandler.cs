/*
 * Subscribes to RemoteActionManager's remote actions while enabled and unsubscribes on disable,
 * and the handler ignores every action it receives.
 */
using UnityEngine;

public class FlurryRemoteActionHandler : StaticScript
{
	void OnEnable()
	{
		RemoteActionManager.onRemoteAction += HandleRemoteActionManageronRemoteAction;
	}

	void OnDisable()
	{
		RemoteActionManager.onRemoteAction -= HandleRemoteActionManageronRemoteAction;
	}

	void HandleRemoteActionManageronRemoteAction (RemoteAction action)
	{
		//No action.
	}
}
