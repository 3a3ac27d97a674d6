/*
 * Gives a button its press feedback. On DOWN it enlarges the collider, shrinks the button and
 * plays a sound. On TRIGGERED or OUT it restores the collider and scale. While the hint arrow
 * points at some other input, presses are ignored unless isHintException is set. The hint arrow is
 * detached on press and reattached on release.
 */
using UnityEngine;

public class DefaultButton : MonoBehaviour {

	private InputElement inputElement;
	public Type type;
	public bool isDisableScale;
	public bool isMap = false;
	public bool isHintException = false;

	public enum Type{
		STANDARD,
		BACK,
		CLOSE,
		CUSTOM
	}

	private Vector3 startScale;
	private Vector3 startBoxColliderScale;

	private BoxCollider boxCollider;

	void Awake(){
		inputElement = GetComponent<InputElement>();
		boxCollider = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// The starting scales are captured in Start, after Awake has found the collider.
	/// </summary>
	void Start(){
		startScale = transform.localScale;

		if(boxCollider != null)
		{
			startBoxColliderScale = boxCollider.size;
		}
	}
	
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
	}

	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input){
		if(action == InputElement.InputAction.DOWN) {
			// This ignores the press while the hint arrow targets a different input.
			if(!isHintException && GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
				return;
			}

			// Map buttons don't react while any window is open.
			if(isMap && WindowManager2.GetInstance().currentWindow != null) {
				return;
			}

			GlobalAssetManager.GetInstance().hintArrow.Deparent();

			if(boxCollider != null)
			{
				// While pressed, the collider grows to 1.3 times its starting size, so a size of 1
				// becomes 1.3.
				boxCollider.size = startBoxColliderScale * 1.3f;
			}

			if(element == inputElement){
				if(!isDisableScale){
					// The pressed scale is 0.9 times the starting scale, unless isDisableScale is
					// set.
					transform.localScale = startScale * 0.9f;
				}
				PlayAudio();
			}
		}
		else if(action == InputElement.InputAction.TRIGGERED || action == InputElement.InputAction.OUT) {
			if(!isHintException && GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
				return;
			}

			if(boxCollider != null)
			{
				boxCollider.size = startBoxColliderScale;
			}

			if(element == inputElement && !isDisableScale){
				ResetScale();
			}

			GlobalAssetManager.GetInstance().hintArrow.Reparent();
		}
	}

	public void ResetScale(){
		transform.localScale = startScale;
	}

	void PlayAudio(){
		switch(type){
		case Type.STANDARD:
			GlobalSoundManager.instance.PlayOneShotById("ui_click",0.6f);
			break;
		case Type.BACK:
		// BACK and CLOSE share the "ui_back" sound.
		case Type.CLOSE:
			GlobalSoundManager.instance.PlayOneShotById("ui_back",0.6f);
			break;
		case Type.CUSTOM:
			// CUSTOM plays the AudioSource on this object, if there is one.
			if(audio != null){
				audio.Play();
			}
			break;
		}
	}

}
