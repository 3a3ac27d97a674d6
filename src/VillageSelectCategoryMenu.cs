/*
 * Window offering building or plant categories for village placement. Close and back presses close
 * it, and the buildings and plants buttons open the matching selection window.
 * HandleOnSelectCategory opens the defence item menu for a given category after logging tracking
 * events.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageSelectCategoryMenu : Window2
{
	public InputElement closeButton;
	public InputElement backButton;
	public InputElement buildingsButton;
	public InputElement plantsButton;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		backButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		buildingsButton.inputAction += HandleinputAction;
		plantsButton.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		backButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		buildingsButton.inputAction -= HandleinputAction;
		plantsButton.inputAction -= HandleinputAction;
	}

	private void HandleOnSelectCategory (PlaceableInfo.Category cat)
	{
		// The category is reported through both Track and TrackGAEvent.
		TrackingManager.Track("SelectDefenceCategory", cat.ToString());
		TrackingManager.TrackGAEvent("Editor", "Select Defence Category", cat.ToString());
		
		WindowManager2.GetInstance().OpenWindow<DefenceBuildSelectItemMenu>(new DefenceBuildSelectItemMenuParams
		{
			category = cat,
		});
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// Input is dropped while the hint arrow's IsActive reports true for this element.
		if (GlobalAssetManager.GetInstance().hintArrow.IsActive(element))
			return;

		// Runs for every action, pressed or not, and cancels pending input on each global camera
		// handler tagged MainCamera before any press is handled.
		GlobalCameraInputHandler.FindAll(cam => cam.CompareTag("MainCamera")).ForEach(cam => cam.CancelInputs());

		if (action == InputElement.InputAction.PRESS)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == backButton)
			{
				CloseSelf();
			}
			else if (element == buildingsButton)
			{
				WindowManager2.GetInstance().OpenWindow<VillageSelectBuildingMenu>();
			}
			else if (element == plantsButton)
			{
				WindowManager2.GetInstance().OpenWindow<VillageSelectPlantMenu>();
			}
		}
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		OnOpenComplete ();
		yield break;
	}
}
