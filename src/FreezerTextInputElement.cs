/*
 * Copies the input's display text onto this object's tk2d text mesh, then raises the base update
 * event.
 */
using UnityEngine;

public class FreezerTextInputElement : TextInputElement
{
	private tk2dTextMesh textField;

	private void Awake()
	{
		textField = GetComponent<tk2dTextMesh>();
	}

	protected override void RaiseUpdateEvent()
	{
		textField.text = GetDisplayText();
		textField.Commit();

		base.RaiseUpdateEvent();
	}
}
