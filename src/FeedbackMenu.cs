/*
 * Collects a player message and sends it as a FeedbackRequest through a TinyMessageMenu overlay.
 * The request is tagged with the build version and the server mode's first letter. The send button
 * is hidden while the request runs. On failure the button returns and the error text is shown, and
 * on success the window closes. A separate button opens a mail link instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;

public class FeedbackMenu : Window2 {
	public InputElement closeButton;
	public InputElement sendButton;
	public InputElement emailButton;
	public TextInputElement nameText;
	public tk2dTextMesh messageLabel;

	private Window2Params param;

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		sendButton.inputAction += HandleinputAction;
		emailButton.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		sendButton.inputAction -= HandleinputAction;
		emailButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == emailButton) {
				// Hands a mailto link to the platform, which opens the device's mail client.
				Application.OpenURL("mailto:hello@velriragame.com");
			} else if (element == sendButton) {
				SendFeedback();
			}
		}
	}

	private void SendFeedback() {
		bool allValid = true;

		// Sending depends on validation. The &= form lets more fields join the same check.
		allValid &= nameText.Validate();
		if (allValid) {
			sendButton.gameObject.SetActive(false);

			messageLabel.text = string.Empty;
			messageLabel.Commit();

			List<FreezerRequest> requests = new List<FreezerRequest>();
			// The tag is "v", the build version, a dash and the first character of the server mode
			// name. For example, version 1.2 with a mode named Live gives "v1.2-L". Substring(0,1)
			// requires a mode name that is not empty.
			requests.Add(new FeedbackRequest(nameText.GetText(), "v"+GameSettings.instance.buildSettings.version+"-"+ClientManager.client.serverMode.ToString().Substring(0,1)));

			WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams(){message="Sending", requests=requests, successMessage="Lovely, thanks!", resolveFunc=HandleRegisterComplete});
		}
	}

	private void HandleRegisterComplete(JSONWrapper json, bool success, string message) {
		if (success) {
			CloseSelf();
		} else {
			messageLabel.text = message;
			messageLabel.Commit();
			sendButton.gameObject.SetActive(true);
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		param = parameters;
		OnOpenComplete ();
		// The field's initial text is set after OnOpenComplete has been called.
		nameText.SetText("ENTER IT HERE", true);
		yield break;
	}
}
