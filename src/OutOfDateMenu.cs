/*
 * Shown when the client build is out of date, it sends the player to an external download page.
 * Which page depends on whether the game is a beta build. The patch-notes button is hidden on
 * open, and no input closes the window.
 */
using UnityEngine;
using System.Collections;

public class OutOfDateMenu : Window2 
{
	public InputElement downloadButton;
	public InputElement patchNotesButton;
	public tk2dTextMesh titleLabel;

	#region Window2 Methods

	protected override void Enable()
	{
		background.inputAction += HandleinputAction;
		patchNotesButton.inputAction += HandleinputAction;
		downloadButton.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
		patchNotesButton.inputAction -= HandleinputAction;
		downloadButton.inputAction -= HandleinputAction;
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.Select) 
		{
			// Beta builds open a direct build download page, and other builds open the app store
			// listing.
			if(element == downloadButton)
			{
				if(GameManager.instance.isBeta)
				{
					Application.OpenURL("http://builds.game.example/latest/");
				}
				else
				{
					Application.OpenURL("market://details?id=com.example.game");
				}
			}
			else if(element == patchNotesButton)
			{
				Application.OpenURL("http://forum.game.example/viewforum.php?f=10");
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// The button is hidden each time the window opens, so its branch in the handler cannot be
		// reached by a visible tap.
		patchNotesButton.gameObject.SetActive(false);
		OnOpenComplete();
		yield break;
	}

	#endregion
}
