/*
 * Tracks its definition when the required InputElement reports a Release, then destroys this
 * component. The input handler is attached only while the component is enabled.
 */
using UnityEngine;

[RequireComponent (typeof (InputElement))]
public class IxveroButton : IxveRoBehaviour {

	private InputElement input;

	private void Awake()
	{
		input = GetComponent<InputElement>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		input.inputAction += HandleInputAction;
	}

	void HandleInputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.Release)
		{
			Ixvero.Track(definition);
			Destroy(this);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		input.inputAction -= HandleInputAction;
	}
}
