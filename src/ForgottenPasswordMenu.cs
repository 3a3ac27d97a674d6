/*
 * Sends a password reset request for the entered email through a TinyMessageMenu overlay. While
 * the request runs, the confirm button is hidden and the message label is cleared. On failure the
 * returned message is shown and the button comes back. On success a confirmation alert opens, and
 * this window is not closed here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;

public class ForgottenPasswordMenu : Window2 {
	public InputElement closeButton;
	public InputElement confirmButton;
	public TextInputElement usernameText;
	public tk2dTextMesh messageLabel;

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		confirmButton.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		confirmButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == confirmButton) {
				// Hiding the button blocks a second request until HandleSendComplete brings it
				// back.
				confirmButton.gameObject.SetActive(false);

				messageLabel.text = string.Empty;
				messageLabel.Commit();

				Debug.Log("---usernameText.GetText():"+usernameText.GetText());
				List<FreezerRequest> requests = new List<FreezerRequest>();
				requests.Add(new ForgottenPasswordRequest(usernameText.GetText()));

				WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams(){message="Checking", requests=requests, resolveFunc=HandleSendComplete});
			}
		}
	}

	private void HandleSendComplete(JSONWrapper json, bool success, string message) {
		if (success) {
			// Uses OpenWindow, not OpenWindowOverlay, for this alert.
			WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams(){title="SUCCESS!", message="Instructions have been sent to your email!", but1Text="OK"});
		} else {
			messageLabel.text = message;
			messageLabel.Commit();
			confirmButton.gameObject.SetActive(true);
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		OnOpenComplete ();
		// Sets the input field's initial text to "Email".
		usernameText.SetText("Email", true);
		yield break;
	}
}
