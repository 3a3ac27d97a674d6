/*
 * Shows a title and message while the client is offline and sends a request to the server every
 * five seconds for as long as the window lives. Select input on the background is caught, but the
 * handler does nothing, so the player cannot dismiss the window this way.
 */
using UnityEngine;
using System.Collections;

public class OfflineMenuParams : Window2Params
{
	public string title = string.Empty;
	public string message = string.Empty;
}

public class OfflineMenu : Window2 
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh messageLabel;

	#region Window2 Methods

	protected override void Enable()
	{
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
	}

	/// <summary>
	/// Subscribed so background selects are consumed, but it deliberately performs no action.
	/// </summary>
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.Select) 
		{
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// Open is reported complete before the labels are filled. Everything after it runs in the
		// same frame, so the order has no visible effect.
		OnOpenComplete();
		// A params object of another type makes the cast null and throws here.
		titleLabel.text = (parameters as OfflineMenuParams).title;
		titleLabel.Commit();
		messageLabel.text = (parameters as OfflineMenuParams).message;
		messageLabel.Commit();

		// Started on this component, so Unity stops the loop when the window's object is destroyed
		// or deactivated.
		StartCoroutine(StartPing());
		yield break;
	}

	IEnumerator StartPing()
	{
		while(true)
		{
			// The first request goes out five seconds after opening, not immediately.
			yield return new WaitForSeconds(5);

			Client.ClientManager.client.Send(new Client.FreezerRequest());
		}
	}

	#endregion
}
