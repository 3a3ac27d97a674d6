/*
 * Shows a news entry as a row with its mission name in upper case. Init stores the entry and draws
 * the title. While the row is enabled, input on it cancels GUI camera inputs.
 */
using UnityEngine;
using System;

using Client;
using Client.Data;
using Client.Data.Codex;

public class NewsListItem : MonoBehaviour {
	
	public InputElement inputElement;
	public tk2dTextMesh titleLabel;
	
	public MissionInfo mission;
	
	public bool isEnabled = true;
	
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
	}
	
	public void SetEnabled(bool isEnabled){
		this.isEnabled = isEnabled;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled){
			return;
		}
		// This runs for every input action while the row is enabled, whatever the action type.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		if (action == InputElement.InputAction.LEFT_UP && input.IsConsideredClick() && this.inputElement == element){
		
		}
	}
	
	public void Init(MissionInfo mission)
	{
		this.mission = mission;
		Refresh();
	}
	
	public void Refresh()
	{
		this.titleLabel.text = this.mission.name.ToUpper();
		this.titleLabel.Commit();
	}
	
}
