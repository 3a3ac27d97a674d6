/*
 * Guild settings tab: admins can toggle the join rule and save it, and any member can leave after
 * a confirmation. The chosen rule lives in curRegType, which Init copies from the alliance; it is
 * sent to the server only when Save is pressed, so toggling alone changes nothing remotely. Save
 * and leave both pass a one-item request list to a TinyMessageMenu overlay, which calls the given
 * resolve function with the outcome. Failures show an alert carrying the returned message.
 */
using System.Collections.Generic;
using Client;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GuildPlayerOptionsPanel : TabPanel
{
	public GameObject settingsGO;
	public InputElement typeLeftButton;
	public InputElement typeRightButton;
	public tk2dTextMesh typeLabel;

	public InputElement leaveButton;
	public InputElement saveButton;
	
	private bool hasDrawn;
	Alliance.RegistrationType curRegType = Alliance.RegistrationType.OPEN;
	
	void OnEnable()
	{
		typeLeftButton.inputAction += HandleinputAction;
		typeRightButton.inputAction += HandleinputAction;
		leaveButton.inputAction += HandleinputAction;
		saveButton.inputAction += HandleinputAction;
	}
	void OnDisable()
	{
		typeLeftButton.inputAction -= HandleinputAction;
		typeRightButton.inputAction -= HandleinputAction;
		leaveButton.inputAction -= HandleinputAction;
		saveButton.inputAction -= HandleinputAction;
	}
	/// <summary>
	/// Both arrow buttons call the same toggle, since it flips between just two rule values.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.click)
		{
			if(element == leaveButton)
			{
				LeaveGuild();
			}
			else if(element == typeLeftButton)
			{
				ChangeRegType();
			}
			else if(element == typeRightButton)
			{
				ChangeRegType();
			}
			else if(element == saveButton)
			{
				SaveSettings();
			}
		}
	}
	private void SaveSettings()
	{
		List<FreezerRequest> requests = new List<FreezerRequest>();
		// The rule is sent as its enum name, for example "INVITE".
		requests.Add(new SaveAllianceSettingsRequest(ClientManager.client.userData.alliance.id, curRegType.ToString()));
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
		                                                                {
			message = "Saving",
			overrideTime = 3f,
			requests = requests,
			successMessage = "Saved!",
			resolveFunc = HandleSaveComplete
		});
	}
	
	private void HandleSaveComplete (JSONWrapper json, bool success, string message)
	{
		if(!success)
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
			{
				title = "OOPS",
				message = message,
				but1Text = "OK"
			});
		}
	}
	
	private void ChangeRegType()
	{
		if(curRegType == Alliance.RegistrationType.OPEN)
		{
			curRegType = Alliance.RegistrationType.INVITE;
		}
		else if(curRegType == Alliance.RegistrationType.INVITE)
		{
			curRegType = Alliance.RegistrationType.OPEN;
		}
		Refresh();
	}
	/// <summary>
	/// The settings block is shown only when the current username is an admin of the alliance; the
	/// label text follows curRegType.
	/// </summary>
	private void Refresh()
	{
		Debug.Log("--ad min:" + ClientManager.client.userData.alliance.IsAdmin(ClientManager.client.Username));
		settingsGO.SetActive(ClientManager.client.userData.alliance.IsAdmin(ClientManager.client.Username));
		switch(curRegType)
		{
		case Alliance.RegistrationType.OPEN:
			typeLabel.text = "Anyone can join";
			break;

		case Alliance.RegistrationType.INVITE:
			typeLabel.text = "Join by request";
			break;
		}
	}
	
	private void LeaveGuild()
	{
		// The confirmation opens through the CORE window manager, and DoLeaveGuild runs only from
		// its YES button.
		WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams
		{
			title = "LEAVE GUILD?",
			message = "Are you sure you want to leave the guild?",
			but1Text = "YES",
			but1Func = DoLeaveGuild,
			but2Text = "NO"
		});
	}
	private void DoLeaveGuild()
	{
		List<FreezerRequest> requests = new List<FreezerRequest>();
		requests.Add(new LeaveAllianceRequest());
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
		{
			message = "Leaving guild",
			requests = requests,
			resolveFunc = HandleFetchComplete
		});
	}


	/// <summary>
	/// A successful leave closes the current window of the default window manager.
	/// </summary>
	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if(success)
		{
			WindowManager2.GetInstance().CloseWindow();
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
			                                                          {
				title = "OOPS",
				message = message,
				but1Text = "OK"
			});
		}
	}
	
	/// <summary>
	/// Starts from the alliance's stored rule, so the label and any Save match that value until the
	/// player toggles.
	/// </summary>
	public override void Init (Window2 parentWindow)
	{
		curRegType = ClientManager.client.userData.alliance.regType;
		Refresh();
	}
}
