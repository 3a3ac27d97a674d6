/*
 * Alerts the player that a mine defence was looted. ProcessOpen titles the window with the
 * upper-cased region name and adds a line to the body when the defence has no dragon. The gate
 * devices panel is shown for only one region id, and the ok button closes the window.
 */
using UnityEngine;
using System.Collections;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MineLootedAlertMenuParams : Window2Params {
	public UserDefenceDef defence;
}

public class MineLootedAlertMenu : Window2 {
	public PlaceableIconSlotsGrid iconSlotsGrid;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public GameObject gateDevicesInfo;
	public InputElement okButton;
	
	private MineLootedAlertMenuParams param;
	private bool isCallConfirm;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		okButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		okButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == okButton) {
				CloseSelf();
			}
		}
	}
	
	#endregion

	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		param = parameters as MineLootedAlertMenuParams;
		
		// The region must exist in the codex, because the lookup result is used without a check.
		titleLabel.text = CodexWorld.instance.GetRegion(param.defence.regionId).name.ToUpper() + " LOOTED!";
		titleLabel.Commit();
		
		bodyLabel.text = "Your mine has been looted!";
		if (!param.defence.HasDragon()) {
			bodyLabel.text += "\nYou don't have a dragon.";
		}
		
		bodyLabel.Commit();
		
		// Visible only when the region id is exactly "b"; every other region hides it.
		gateDevicesInfo.SetActive(param.defence.regionId == "b");
		
		OnOpenComplete();
		
		yield break;
	}
	
	#endregion
}
