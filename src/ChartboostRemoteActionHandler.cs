/*
 * While enabled, responds to each remote action from RemoteActionManager by starting a coroutine
 * that waits 0.1 seconds and then ends. Disabling the component removes the subscription.
 */
using UnityEngine;
using System.Collections;

public class ChartboostRemoteActionHandler : StaticScript
{
	void OnEnable()
	{
		RemoteActionManager.onRemoteAction += HandleRemoteActionManageronRemoteAction;
	}

	void HandleRemoteActionManageronRemoteAction (RemoteAction action)
	{
		StartCoroutine(Delay(action));
	}

	void OnDisable()
	{
		RemoteActionManager.onRemoteAction -= HandleRemoteActionManageronRemoteAction;	
	}

	IEnumerator Delay(RemoteAction action)
	{
		yield return new WaitForSeconds(.1f);
	}
}
