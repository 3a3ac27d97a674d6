/*
 * Editor for the guild's message text. ProcessOpen prefills the text input from the params. The
 * button sends an UpdateMessageAllianceRequest through a TinyMessageMenu loading overlay.
 * HandleFetchComplete then closes the editor on success, or restores the button and shows the
 * returned message on failure.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;

public class GuildEditDescriptionMenuParams : Window2Params
{
    /// <summary>
    /// Defaults to empty, so opening without a message prefills an empty text.
    /// </summary>
    public string existingMessage = string.Empty;
}

public class GuildEditDescriptionMenu : Window2 
{
    public InputElement closeButton;
	public InputElement searchButton;
    public TextInputElement messageText;
 
	public tk2dTextMesh messageLabel;

    private string usernameSearched;

	protected override void Enable ()
	{
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        background.inputAction += new InputElement.OnInputAction(HandleinputAction);
		searchButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		searchButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
        if (action == InputElement.InputAction.UP)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == searchButton)
			{
                // Hidden while the request is pending so it cannot be sent twice;
                // HandleFetchComplete shows it again if the update fails.
                searchButton.gameObject.SetActive(false);

				UpdateGuild( messageText.inputText );	
			}
		}
	}

	private void UpdateGuild(string message)
	{
		List<FreezerRequest> reqs = new List<FreezerRequest>();
		// The request is handed to the TinyMessageMenu, which reports the outcome through
		// resolveFunc.
		reqs.Add(new UpdateMessageAllianceRequest( message ) );

		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
        {
            message = "Loading",
            requests = reqs,
            resolveFunc = HandleFetchComplete,
        });
	}

	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			CloseSelf();
		}
		else
		{
			searchButton.gameObject.SetActive(true);
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = message,
				but1Text = "OK"
		    });
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
    {		
		OnOpenComplete();

        // The cast and the field access throw if the parameters are missing or of another type.
        messageText.SetText( (parameters as GuildEditDescriptionMenuParams).existingMessage, true );

		yield break;
	}
}
