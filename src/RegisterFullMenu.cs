/*
 * Upgrades the current account with an email and password. A register click checks the email
 * field, then the password field, and shows an alert for the first one that fails. When both pass,
 * it hides the register button and hands a single request to a TinyMessageMenu overlay, which
 * calls HandleRegisterComplete with the result. Success applies the returned user data, sends the
 * tracking events and closes; failure shows the message and brings the button back.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class RegisterFullMenu : Window2
{
	public InputElement closeButton;
	public InputElement registerButton;
	public InputElement termsButton;
	public TextInputElement emailText;
	public TextInputElement passwordText;
	public tk2dTextMesh messageLabel;
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		registerButton.inputAction += HandleinputAction;
		termsButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		registerButton.inputAction -= HandleinputAction;
		termsButton.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.CLICK)
		{
			if(element == closeButton)
			{
				CloseSelf();
			} else if(element == registerButton)
			{
				if(emailText.Validate() == false)
				{
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
					{
						title = "OOPS",
						message = "You need to enter a valid email!",
						but1Text = "OK"
					});
				} else if(passwordText.Validate() == false)
				{
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
					{
						title = "OOPS",
						message = "You need to enter a valid password!",
						but1Text = "OK"
					});
				} else
				{
					// Hiding the button blocks a second request while one is pending;
					// HandleRegisterComplete shows it again on failure.
					registerButton.gameObject.SetActive(false);
		
					messageLabel.text = string.Empty;
					messageLabel.Commit();
						
					List<FreezerRequest> requestList = new List<FreezerRequest>{
		                new RegisterFullRequest(emailText.GetText(), passwordText.GetText())
		            };

					WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
					{
						message = "Confirming",
						requests = requestList,
						successMessage = "Confirmed!",
						resolveFunc = HandleRegisterComplete
					});
				}
			} else if(element == termsButton)
			{
				UnityEngine.Application.OpenURL("http://www.renrorel.com/termsofuse/");
			}
		}
	}
	
	void HandleRegisterComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
        {
			JSONWrapper userJSON = new JSONWrapper();
			// User data is applied only when the reply carries a "user" object; tracking and
			// closing happen either way.
			if(json.Get("user", ref userJSON))
			{
				userJSON.PopulateFromJSON(userJSON);
				ClientManager.client.User.PopulateFromJSON(userJSON);
			}
                
            TrackingManager.Track("RegisterFull");
            TrackingManager.TrackGAEvent("Player", "Register Full");
            TrackingManager.TrackUnity("RegisterFull");
            TrackingManager.TrackAdjust("RegisterFull");

			CloseSelf();
		} else
		{
			// The failure message from the overlay is shown in place and the window stays open for
			// another try.
			messageLabel.text = message;
			messageLabel.Commit();
			
			registerButton.gameObject.SetActive(true);
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
        OnOpenComplete();
		
		// The fields are filled with their prompt words as text once open completes.
		emailText.SetText("Email");
		passwordText.SetText("Password");

		yield break;
	}
}
