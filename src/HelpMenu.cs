/*
 * Help window with buttons for chat, feedback and two social pages. Unlike the guild menus, it
 * handles clicks without checking the hint arrow. On open, a logged-out client loses the chat
 * button and the feedback button moves to the centre.
 */
using UnityEngine;
using System.Collections;

public class HelpMenu : Window2 {
	public InputElement closeButton;
	public InputElement chatButton;
	public InputElement feedbackButton;
	public InputElement facebookButton;
	public InputElement twitterButton;
	
	public HelpMenu() {
	}
	
	protected override void Enable() {
		// Enable and Disable subscribe and unsubscribe the same six handlers, in matching pairs.
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;

		chatButton.inputAction += HandleinputAction;
		feedbackButton.inputAction += HandleinputAction;
		twitterButton.inputAction += HandleinputAction;
		facebookButton.inputAction += HandleinputAction;
	}

	protected override void Disable() {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;

		chatButton.inputAction -= HandleinputAction;
		feedbackButton.inputAction -= HandleinputAction;
		twitterButton.inputAction -= HandleinputAction;
		facebookButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == chatButton) {
				WindowManager2.GetInstance().OpenChat();
			} else if (element == feedbackButton) {
				WindowManager2.GetInstance().OpenWindow<FeedbackMenu>();
			} else if (element == twitterButton) {
				// Application.OpenURL hands the address to the platform, which normally opens it
				// outside the game.
				Application.OpenURL("http://twitter.com/examplestudiogame");
			} else if (element == facebookButton) {
				Application.OpenURL("http://facebook.com/examplestudiogame");
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		if (Client.ClientManager.client.isLoggedIn == false) {
			// Chat needs a logged-in client, so the button is hidden rather than left to fail.
			chatButton.gameObject.SetActive(false);

			var pos = feedbackButton.transform.localPosition;
			// Only x is changed, so the button keeps its vertical position and depth.
			pos.x = 0f;
			feedbackButton.transform.localPosition = pos;
		}

		// Signals completion itself and ends at once instead of running base.ProcessOpen.
		OnOpenComplete();
		yield break;
	}
}
