/*
 * While enabled, subscribes to the InputElement on the same object and clears
 * Map.instance.isButtonInteracting on every CLICK action. OnDisable removes the handler again.
 */
using UnityEngine;

public class MapGlobalCam : MonoBehaviour
{
	protected void OnEnable()
	{
		InputElement inputElement = this.GetComponent<InputElement>();
		inputElement.inputAction+=HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.CLICK)
		{
			Map.instance.isButtonInteracting=false;
		}
	}
	
	protected void OnDisable()
	{
		InputElement inputElement = this.GetComponent<InputElement>();
		inputElement.inputAction-=HandleinputAction;
		
	}
}
