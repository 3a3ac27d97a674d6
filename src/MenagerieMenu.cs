/*
 * Pages through the user's menagerie pets one at a time, showing the current pet's name from the
 * pet codex. ProcessOpen reads the pet list and shows the pet at scrollIndex. The next and
 * previous buttons move the index, wrapping around at both ends, and redraw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MenagerieMenu : Window2 {
	public InputElement closeButton;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh costLabel;
	public InputElement upgradeButton;
	public InputElement nextButton;
	public InputElement prevButton;
	
	private List<PetDef> pets;
	/// <summary>
	/// Not reset on open, so it carries over between openings of this instance; RefreshDisplay
	/// skips drawing whenever the index is past the end of the list.
	/// </summary>
	private int scrollIndex;
	private PetDef currentPetDef;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		upgradeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		nextButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		prevButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		upgradeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		nextButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		prevButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers
	
	private void HandleOnMenagerieUpdated () {
		// A change of zero re-applies the wrap rules to the current index before redrawing.
		ScrollPets(0);
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		// Every input event, not only DOWN, first cancels inputs on the camera handlers tagged
		// MainCamera or GUICamera.
		List<GlobalCameraInputHandler> camList = GlobalCameraInputHandler.FindAll(cam => cam.CompareTag("MainCamera") || cam.CompareTag("GUICamera"));
		camList.ForEach(cam => cam.CancelInputs());

		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == upgradeButton) {
				return;
			} else if (element == nextButton) {
				ScrollPets(1);
			} else if (element == prevButton) {
				ScrollPets(-1);
			}
		}
	}
	
	#endregion
	
	#region Logic
	
	private void ScrollPets (int change) {
		scrollIndex += change;
		// Wraps both ways. With 3 pets, previous from 0 gives -1, which becomes 2; next from 2
		// gives 3, which becomes 0. With no pets the index settles at 0.
		if (scrollIndex < 0) {
			scrollIndex = Mathf.Max(pets.Count - 1, 0);
		} else if (scrollIndex >= pets.Count) {
			scrollIndex = 0;
		}
		
		RefreshDisplay();
	}
	
	private void RefreshDisplay () {
		// An empty list or a pet type unknown to the codex leaves the title unchanged.
		if (scrollIndex >= pets.Count) {
			return;
		}
		
		currentPetDef = pets[scrollIndex];
		PetInfo info = CodexPets.instance.GetPet(currentPetDef.type);
		if (info == null) {
			return;
		}
		
		titleLabel.text = info.name.ToUpper();
		titleLabel.Commit();
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		pets = ClientManager.client.userData.menagerie.pets;
		OnOpenComplete();
		
		RefreshDisplay();
		
		yield break;
	}
	
	#endregion
}
