/*
 * Popup window shown for an upgraded building: it stores its parameters, clears the title text and
 * completes opening, and closes only when the close button is pressed.
 */
using System.Collections;
using Client.Data.Codex;
using UnityEngine;

public class VillageBuildingUpgradedMenu : Window2
{
	//view
	public tk2dTextMesh titleLabel;
	public InputElement closeButton;
	public ItemSlotsHorizontal itemSlots;
	
	private VillageBuildingUpgradedMenuParams param;
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		// Background presses reach the handler too but match no branch, so they do nothing.
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.PRESS)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as VillageBuildingUpgradedMenuParams;
	
		titleLabel.text = string.Empty;
		// tk2dTextMesh changes appear only after Commit rebuilds the mesh.
		titleLabel.Commit();
		
		OnOpenComplete ();
		yield break;
	}
}
