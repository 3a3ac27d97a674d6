/*
 * Registers the current user under a chosen name. A register click hides the button, strips
 * unwanted characters from the typed name and sends one request through a TinyMessageMenu overlay.
 * HandleRegisterComplete records the outcome in isCloseTiny; HandleTinyClose runs when the overlay
 * closes and closes this window only after a success. The login button opens the login window in
 * the core window manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Client;
using Client.Data;
using Client.Data.Codex;

public class RegisterMenu : Window2
{
	public InputElement closeButton;
	public InputElement registerButton;
	public InputElement loginButton;
	public TextInputElement usernameText;
	public tk2dTextMesh messageLabel;
	public UnityEngine.MeshRenderer characterIcon;

	/// <summary>
	/// Set only on success and never cleared; it tells HandleTinyClose whether this window should
	/// close along with the overlay.
	/// </summary>
	private bool isCloseTiny;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		registerButton.inputAction += HandleinputAction;
		loginButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		registerButton.inputAction -= HandleinputAction;
		loginButton.inputAction -= HandleinputAction;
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
		
				string newUserName = usernameText.GetText( );
				// Each character other than a letter, digit or space is removed, so "Sir_Bob!"
				// becomes "SirBob".
				newUserName = System.Text.RegularExpressions.Regex.Replace(newUserName, "[^a-zA-Z0-9 ]!?", string.Empty);
				
				List<FreezerRequest> requestList = new List<FreezerRequest>{
					new RegisterRequest(newUserName, ClientManager.client.userData)
				};
				
				WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
				{
					message = "Confirming",
					requests = requestList,
					resolveFunc = HandleRegisterComplete,
					closeFunc = HandleTinyClose
				});
				
			} else if(element == loginButton)
			{
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<LoginMenu>();
			}
		}
	}
	
	void HandleRegisterComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
        {
			// userData's commands are cleared on success, before tracking and the map's
			// post-register prompt.
			ClientManager.client.userData.ClearCommands();
				
			JSONWrapper userJSON = new JSONWrapper();
			
			TrackingManager.Track("Register");
			TrackingManager.TrackGAEvent("Player", "Register");
			TrackingManager.TrackUnity("Register");
			TrackingManager.TrackAdjust("Register");
			
			Map.instance.PromptPostRegister();

			isCloseTiny = true;
		} else
		{
			// On failure the overlay closes without closing this window, because isCloseTiny stays
			// false.
			messageLabel.text = message;
			messageLabel.Commit();
			
			registerButton.gameObject.SetActive(true);
		}
	}

	void HandleTinyClose()
	{
		if(isCloseTiny == true)
		{
			CloseSelf();
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		// The portrait is loaded from Resources by person 2's icon name; a missing texture falls
		// back to icon_unknown.
		characterIcon.sharedMaterial.mainTexture = UnityEngine.Resources.Load(CodexPersons.instance.GetPerson(2).GetIcon()) as UnityEngine.Texture2D;

		if(characterIcon.sharedMaterial.mainTexture == null)
		{
			characterIcon.sharedMaterial.mainTexture = UnityEngine.Resources.Load("icon_unknown") as UnityEngine.Texture2D;
		}
		
		// sharedMaterial is changed, so every renderer that uses this material gets the texture
		// and alpha as well.
		characterIcon.sharedMaterial.SetFloat("_Alpha", 1);
		
			
        OnOpenComplete();
		
		usernameText.SetText("Name");

		yield break;
	}
}
