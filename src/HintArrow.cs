/*
 * Shows a pulsing pointer sprite that attaches to a target after a delay, fades in, and moves back
 * and forth along a direction set by its rotation. InitCo is a coroutine: it first resets through
 * HideMe, then waits. If HideMe has not cleared isWaiting in the meantime, it parents the arrow to
 * the target and records both local and world start and end points. Update then fades the sprite
 * in and oscillates between those points while isEnabled is set. Deparent switches the movement to
 * world space under the earlier parent, and Reparent switches it back under the target.
 */
using UnityEngine;
using System.Collections;
using Client.Data;
using System;

public class HintArrow : MonoBehaviour
{
	public enum Type
	{
		NONE				= 0,
		UPGRADE_HEADQUARTERS= 1,
		CRAFT_LORIAN_DAGGER	= 2,
		UPGRADE_MINE		= 3,
		ARMOURY_CRAFT		= 4,
		ARMOURY_CRAFT_COMMON_CHAINMAIL	= 5,
		HERO_EQUIP			= 6,
		HERO_EQUIP_COMMON_CHAINMAIL 	= 7,
		BUILD_ARCHITECT		= 8,
		PURCHASE_SICKLE		= 9,
		RECRUIT_TROOP		= 10,
		PURCHASE_FIRESTRIKE	= 11,
	}

	public enum Rotation
	{
		LEFT	= 0,
		RIGHT	= 1,
		UP		= 2,
		DOWN	= 3,
	}
	
	public GeekSprite sprite;
	private Transform targetTransform;
	private Vector3 targetOffset;
	private Color startCol		= Color.white;
	private Color endCol		= new Color(0.5f, 0.5f, 0.5f);
	
	private Vector3 localScale;
	private Vector3 localOffset;
	private Vector3 localTargetOffset;
	
	private Vector3 worldScale;
	private Vector3 worldOffset;
	private Vector3 worldTargetOffset;
	
	private bool isLocal		= true;
	private Rotation rotation;
	
	public bool isEnabled;
	private bool isWaiting;
	private float startTime;
	
	private Transform prevParent;
	private Camera editUiCam;

	public InputElement targetInput {
		get;
		private set;
	}
	
	public static float DELAY = 0.1f;
	
	void Awake() {
		// Idle arrows sit on the "Hidden" layer, and DontDestroyOnLoad keeps the object alive
		// across scene loads.
		gameObject.layer = LayerMask.NameToLayer("Hidden");
		DontDestroyOnLoad(gameObject);
	}
	
	public IEnumerator InitCo (InputElement inputElement, float delay, Transform targetTransform, Rotation rotation, Vector3 offset, Vector3 targetOffset, Vector3 scale) {
		HideMe();
		targetInput = inputElement;
		isWaiting = true;
		
		yield return new WaitForSeconds(delay);
		// A HideMe call during the wait clears isWaiting, and the setup is then abandoned.
		if (!isWaiting) {
			yield break;
		}
		
		worldScale 		= scale;
		
		if (targetTransform == null) {
			yield break;
		}
		
		gameObject.layer = targetTransform.gameObject.layer;
		prevParent = transform.parent;
		
		this.targetTransform = targetTransform;
		transform.parent = targetTransform;
		
		// The caller's offset is shrunk to 70% before it is used as the local start position.
		offset *= 0.7f;
		this.rotation = rotation;
		switch (rotation) {
			case Rotation.LEFT:
				transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,90f));
				this.targetOffset = new Vector3(2f, 0f, 0f);
				break;
			case Rotation.RIGHT:
				transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,-90f));
				this.targetOffset = new Vector3(-2f, 0f, 0f);
				break;
			case Rotation.UP:
				transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,0f));
				this.targetOffset = new Vector3(0f, 1f, 0f);
				break;
			case Rotation.DOWN:
				transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,180f));
				this.targetOffset = new Vector3(0f, -1f, 0f);
				break;
		}
		
		transform.localPosition = offset;
		transform.localScale = scale;
		
		localScale 		= transform.localScale;
		localOffset 	= transform.localPosition;
		// The bob distance is divided by the arrow's world x scale, e.g. with lossyScale.x 0.5 a
		// LEFT offset of (2,0,0) becomes (4,0,0) in local terms.
		localTargetOffset = localOffset + this.targetOffset / transform.lossyScale.x;
		
		// World-space endpoints are captured as well, so that Deparent can switch modes without
		// recomputing from scratch.
		worldOffset 	= transform.position;
		worldTargetOffset = worldOffset + this.targetOffset;
		
		isEnabled		= true;
		sprite.config.alpha = 0f;
		sprite.RegenerateMesh();
		startTime 		= Time.time;
	}
	
	public void HideMe() {
		isWaiting 		= false;
		isEnabled 		= false;
		isLocal 		= true;
		targetInput		= null;
		
		gameObject.layer = LayerMask.NameToLayer("Hidden");
		
		// Hidden arrows are parked under the GlobalAssetManager object's transform.
		transform.parent = GlobalAssetManager.GetInstance().transform;
	}

	private void Update() {
		if (isEnabled) {
			// Mathf.Lerp clamps its factor, so alpha rises from 0 to 1 over the first 0.4 seconds
			// and then stays at 1.
			sprite.config.alpha = Mathf.Lerp(0f, 1f, (Time.time - startTime) * 2.5f);
			sprite.RegenerateMesh();
			if (isLocal) {
				// (cos(5t)+1)/2 swings between 0 and 1 with a period of about 1.26 seconds, so the
				// arrow moves to the target offset and back.
				transform.localPosition = Vector3.Lerp(localOffset, localTargetOffset, (Mathf.Cos(Time.time * 5f) + 1f) / 2f);
			} else {
				transform.position = Vector3.Lerp(worldOffset, worldTargetOffset, (Mathf.Cos(Time.time * 5f) + 1f) / 2f);
			}
		}
	}
	
	//Converts a HintArrow that parented to another object to a pure world space HintArrows
	public void Deparent() {
		if (!isEnabled) {
			return;
		}
		
		isLocal = false;
		Vector3 lastPos = transform.localPosition;
		// The arrow briefly moves to localOffset to read its world start point, then returns to
		// its current position so it does not jump.
		transform.localPosition = localOffset;
		worldOffset = transform.position;
		worldTargetOffset = worldOffset + targetOffset;
		transform.localPosition = lastPos;
		transform.parent = prevParent;
	}
	
	public void Reparent() {
		if (!isEnabled) {
			return;
		}
		
		transform.parent = targetTransform;
		transform.localScale = localScale;
		isLocal = true;
	}

	public bool IsActive(InputElement element) {
	 	// True only while the arrow is shown for an input element other than the one given.
	 	return isEnabled && targetInput != null && targetInput != element;
	}
}
