/*
 * Listens for remote actions while enabled. Each action starts a coroutine on this component that
 * waits 0.1 seconds and then ends.
 */
using UnityEngine;
using System.Collections;

public class VungleRemoteActionHandler : StaticScript {

	void OnEnable() {
		RemoteActionManager.onRemoteAction +=  HandleRemoteActionManageronRemoteAction;
	}

	void HandleRemoteActionManageronRemoteAction (RemoteAction action)
	{
		StartCoroutine(Delay(action));
	}

	IEnumerator Delay(RemoteAction action) {
		yield return new WaitForSeconds(0.1f);
		
	}

	void OnDisable() {
		RemoteActionManager.onRemoteAction -=  HandleRemoteActionManageronRemoteAction;
	}
}
