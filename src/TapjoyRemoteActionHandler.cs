/*
 * Subscribes an empty handler to RemoteActionManager.onRemoteAction while enabled and removes it
 * when disabled.
 */
using UnityEngine;

public class TapjoyRemoteActionHandler : StaticScript {

	void OnEnable() {
		RemoteActionManager.onRemoteAction += HandleRemoteActionManageronRemoteAction;
	}

	void HandleRemoteActionManageronRemoteAction (RemoteAction action)
	{
	}

	void OnDisable() {
		RemoteActionManager.onRemoteAction -= HandleRemoteActionManageronRemoteAction;
	}
}
