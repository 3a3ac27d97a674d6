/*
 * Swinging door that tweens its local rotation between its starting rotation and one 100 degrees
 * further around z, and can close itself after a delay.
 */
using UnityEngine;
using System.Collections;

public class ForestTowerDoor : MonoBehaviour {

	Vector3 closedRotation;
	Vector3 openRotation;

	void Start ()
	{
		//set the specific opening rotation for this door
		closedRotation = transform.localRotation.eulerAngles;
		openRotation = new Vector3 (closedRotation.x, closedRotation.y, closedRotation.z + 100);
	}

	[ContextMenu ("Open")]
	public void Open ()
	{
		// A negative delay means the door stays open until Close is called.
		Open (-1);
	}

	public void Open (float closeDelay)
	{
		iTween.RotateTo (gameObject, iTween.Hash (
			"time", 0.8f,
			"rotation", openRotation,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutSine
		));
		// A zero or negative delay skips the auto-close. ForestTower passes 2, so its door starts
		// closing 2 seconds after it starts opening, and each tween lasts 0.8 seconds.
		if (closeDelay > 0) {
			StartCoroutine (CloseAfterDelay (closeDelay));
		}
	}

	public IEnumerator CloseAfterDelay (float sec)
	{
		yield return new WaitForSeconds (sec);
		Close ();
	}

	[ContextMenu ("Close")]
	public void Close ()
	{
		iTween.RotateTo (gameObject, iTween.Hash (
			"time", 0.8f,
			"rotation", closedRotation,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutSine
		));
	}
}
