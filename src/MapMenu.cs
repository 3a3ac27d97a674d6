/*
 * Map screen whose buttons start the Game scene. The defence button opens the player's region "a"
 * defence in edit mode, and the first attack button starts a PvP game. The choice is written to
 * static GameSceneSettings before SceneLoader loads the scene, so it outlasts the scene change.
 */
using UnityEngine;
using System.Collections;
using Client;
using System.Collections.Generic;
using Client.Data;

public class MapMenu : Window2 {

	public InputElement myDefenceButton;
	public InputElement attack1Button;
	public InputElement attack2Button;
	public InputElement attack3Button;
	
	protected override void Enable() {
		myDefenceButton.inputAction += HandleinputAction;
		attack1Button.inputAction += HandleinputAction;
		attack2Button.inputAction += HandleinputAction;
		attack3Button.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		myDefenceButton.inputAction -= HandleinputAction;
		attack1Button.inputAction -= HandleinputAction;
		attack2Button.inputAction -= HandleinputAction;
		attack3Button.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {

		// Runs for every input action from these buttons, before the action type is tested, and
		// cancels pending inputs on the cameras tagged MainCamera or GUICamera.
		GlobalCameraInputHandler.FindAll( delegate(GlobalCameraInputHandler cam) {
			return cam.CompareTag("MainCamera") || cam.CompareTag("GUICamera");
		}).ForEach( delegate(GlobalCameraInputHandler cam) {
			cam.CancelInputs();
		});

		// Reacts on press rather than on click, unlike the other menus.
		if(action == InputElement.InputAction.DOWN){
			if(element == this.myDefenceButton) {
				GameSceneSettings.defence = ClientManager.client.userData.defences.GetDefenceByRegion("a");
				GameSceneSettings.mode = GameMode.EDIT;
				SceneLoader.GetInstance().LoadScene("Game");
			}else if(element == this.attack1Button) {
				GameSceneSettings.mode = GameMode.GAME;
				GameSceneSettings.gameInfoMode = GameInfoMode.PVP;
				SceneLoader.GetInstance().LoadScene("Game");
			}
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		this.OnOpenComplete();
		yield break;
	}
}
