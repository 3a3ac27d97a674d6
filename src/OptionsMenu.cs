/*
 * Acts as a hub that opens settings, profile or login, help, or quits the game, according to which
 * button is selected. Enable and Disable add and remove the same handler on all six elements.
 * Close and background share the handler, but only the close button closes the window.
 */
using UnityEngine;
using System.Collections;
using Client;

public class OptionsMenu : Window2
{
	public InputElement settingsButton;
	public InputElement loginButton;
	public InputElement closeButton;
	public InputElement helpButton;
	public InputElement quitButton;

	#region Window2 Methods

	protected override void Enable()
	{
		settingsButton.inputAction += HandleinputAction;
		loginButton.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		helpButton.inputAction += HandleinputAction;
		quitButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		settingsButton.inputAction -= HandleinputAction;
		loginButton.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		helpButton.inputAction -= HandleinputAction;
		quitButton.inputAction -= HandleinputAction;
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.Select) 
		{
			if(element == closeButton)
			{
				CloseSelf();
			}
			else if(element == settingsButton)
			{
				// OpenWindow is used rather than an overlay, and this menu does not close itself.
				// Any change in stacking comes from the window manager.
				WindowManager2.GetInstance().OpenWindow<SettingsMenu>();
			}
			else if(element == loginButton && ClientManager.client.isLoggedIn)
			{
				WindowManager2.GetInstance().OpenWindow<ProfileMenu>();
			}
			else if(element == loginButton)
			{
				WindowManager2.GetInstance().OpenWindow<LoginMenu>();
			}
			else if(element == helpButton)
			{
				WindowManager2.GetInstance().OpenWindow<HelpMenu>();
			}
			else if (element == quitButton)
			{
				GameManager.instance.QuitGame();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		OnOpenComplete();
		yield break;
	}

	#endregion
}
