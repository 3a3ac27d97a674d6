/*
 * Shows a modal alert with a title, a body and up to two buttons. The content comes either from a
 * server alert object or from plain title, message and button texts in the open parameters.
 * ProcessOpen picks the mode by whether param.alert is set and lays out the buttons. In alert mode
 * a button press reports the chosen button text through Alerts.CloseAlert at once. In plain mode a
 * press only records which button was pressed, and FinaliseDestroy runs the matching callback once
 * the window is being torn down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AlertMenu : Window2
{
	public delegate void ClickAction();
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	
	public tk2dTextMesh linkLabel;
	public InputElement linkButton;

	public GeekSprite button1Sprite;
	public GeekSprite9Slice button1Sprite9Slice;
	public InputElement button1;
	public tk2dTextMesh button1Label;
	public GeekSprite button2Sprite;
	public InputElement button2;
	public tk2dTextMesh button2Label;
	public Transform centreButtonLocation;
	
	private AlertMenuParams param;
	/// <summary>
	/// These flags are set only in plain mode and are read in FinaliseDestroy, so a button callback
	/// runs during teardown rather than inside the input event.
	/// </summary>
	private bool isCallFunc1 = false;
	private bool isCallFunc2 = false;
	
	protected override void Enable()
	{
		button1.inputAction += HandleinputAction;
		button2.inputAction += HandleinputAction;
		linkButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		button1.inputAction -= HandleinputAction;
		button2.inputAction -= HandleinputAction;
		linkButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if ( action == InputElement.InputAction.DOWN)
		{
			if (element == button1)
			{
				if (param.alert != null)
				{
					// In alert mode the pressed button's label is reported back as the choice:
					// index 0 here, index 1 for button2. button2 is hidden when the alert has
					// exactly one button.
					Alerts.CloseAlert(param.alert, param.alert.buttons[0].text);
				}
				else
				{
					isCallFunc1 = true;
				}
				CloseSelf();
			}
			else if (element == button2)
			{
				if (param.alert != null)
				{
					Alerts.CloseAlert(param.alert, param.alert.buttons[1].text);
				}
				else
				{
					isCallFunc2 = true;
				}
				CloseSelf();
			}
		}
	}

	public override void FinaliseDestroy() 
	{
		// With an alert neither flag is ever set, so neither callback runs in that mode.
		if (isCallFunc1 && param.but1Func != null)
		{
			param.but1Func();
		}

		if (isCallFunc2 && param.but2Func != null)
		{
			param.but2Func();
		}

		base.FinaliseDestroy();
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as AlertMenuParams;

		if (param.alert != null)
		{
			titleLabel.text = param.alert.title;
			titleLabel.Commit();
			bodyLabel.text = param.alert.body;
			bodyLabel.Commit();
			// A single alert button is moved to the centre slot and button2 is hidden. With two
			// buttons both labels are used as given, not upper-cased. Any other count leaves the
			// buttons as they are in the prefab.
			if (param.alert.buttons.Count == 1)
			{
				button2.gameObject.SetActive(false);
				button1.transform.localPosition = this.centreButtonLocation.localPosition;
				button1Label.text = param.alert.buttons[0].text;
				button1Label.Commit();
			}
			else if (param.alert.buttons.Count == 2)
			{
				button2Label.text = param.alert.buttons[1].text;
				button2Label.Commit();
				button1Label.text = param.alert.buttons[0].text;
				button1Label.Commit();
			}
		}
		else
		{
			titleLabel.text = param.title.ToUpper();
			titleLabel.Commit();
			bodyLabel.text = param.message;
			bodyLabel.Commit();
			// but1Text and but2Text must be non-null because Length is read. An empty text hides
			// that button.
			if (param.but1Text.Length > 0)
			{
				button1Label.text = param.but1Text.ToUpper();
				button1Label.Commit();
			}
			else
			{
				button1.gameObject.SetActive(false);
			}
			if (param.but2Text.Length > 0)
			{
				button2Label.text = param.but2Text.ToUpper();
				button2Label.Commit();
			}
			else
			{
				// With no second button, the first is moved to the centre slot so the lone button
				// is not left off to one side.
				button2.gameObject.SetActive(false);
				button1.transform.localPosition = this.centreButtonLocation.localPosition;
			}
		}


		OnOpenComplete();
		yield break;
	}
}
