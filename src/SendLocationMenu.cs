/*
 * Takes a location string passed in the open params and either submits it to the server under a
 * name or stores it in one of three PlayerPrefs editor slots. Submit saves the typed name, hides
 * the button and sends a request through a TinyMessageMenu overlay, whose result reaches
 * HandleRegisterComplete. A slot button writes the data and closes at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Client;
using Client.Data;

public class SendLocationMenuParams : Window2Params
{
	/// <summary>
	/// Raw location data; it goes to slots unchanged and is escaped only for submission.
	/// </summary>
	public string data;
}

public class SendLocationMenu : Window2
{
	public InputElement closeButton;
	public InputElement registerButton;
	public InputElement slot1Button;
	public InputElement slot2Button;
	public InputElement slot3Button;
	public TextInputElement nameText;
	public tk2dTextMesh messageLabel;

	private SendLocationMenuParams param;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		registerButton.inputAction += HandleinputAction;
		slot1Button.inputAction += HandleinputAction;
		slot2Button.inputAction += HandleinputAction;
		slot3Button.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		registerButton.inputAction -= HandleinputAction;
		slot1Button.inputAction -= HandleinputAction;
		slot2Button.inputAction -= HandleinputAction;
		slot3Button.inputAction -= HandleinputAction;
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
				registerButton.gameObject.SetActive(false);

				messageLabel.text = string.Empty;
				messageLabel.Commit();

				// The name is saved before sending, so it is prefilled next time even if the
				// submit fails.
				UnityEngine.PlayerPrefs.SetString("lastSendLocationName", nameText.GetText());
						
				List<FreezerRequest> requestList = new List<FreezerRequest>{
					new SendLocationRequest(ClientManager.client.isLoggedIn == true ? ClientManager.client.User.username : "Guest", nameText.GetText(), param.data.Replace("\\","\\\\"))
				};
				
				WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
				{
					message = "Submitting",
					requests = requestList,
					resolveFunc = HandleRegisterComplete
				});
			} else if(element == slot1Button)
			{
				// Each slot write replaces whatever that slot held before.
				UnityEngine.PlayerPrefs.SetString("EditorSlot1", param.data);
				CloseSelf();
			} else if(element == slot2Button)
			{
				UnityEngine.PlayerPrefs.SetString("EditorSlot2", param.data);
				CloseSelf();
			} else if(element == slot3Button)
			{
				UnityEngine.PlayerPrefs.SetString("EditorSlot3", param.data);
				CloseSelf();
			}
		}
	}
	
	void HandleRegisterComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
        {
	        JSONWrapper userJSON = new JSONWrapper();
			
			CloseSelf();
		} else
		{
			// On failure the message is shown and the button returns, so the user can submit
			// again.
			messageLabel.text = message;
			messageLabel.Commit();
			
			registerButton.gameObject.SetActive(true);
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as SendLocationMenuParams;
			
        OnOpenComplete();
		
		// The field starts with the last name used, or "name" if none was saved.
		nameText.SetText(UnityEngine.PlayerPrefs.GetString("lastSendLocationName", "name"));

		yield break;
	}
}
