/*
 * Window with no behaviour: its enable, disable and input hooks are all empty.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class LoadingMenu : Window2
{
	protected override void Enable()
	{
	}

	protected override void Disable()
	{
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
	}
}
