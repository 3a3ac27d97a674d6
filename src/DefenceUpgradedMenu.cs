/*
 * Shows a popup after a defence upgrade. ProcessOpen reads the placeables from its params and
 * builds the title and level text from the first entry. It fills an icon grid with all of the
 * placeables, and for gate devices it reports mission progress. Input is wired in Enable and
 * removed in Disable, and only the OK button closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefenceUpgradedMenu : Window2
{
    public PlaceableIconSlotsGrid iconSlotsGrid;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public InputElement okButton;

	private DefenceUpgradedMenuParams param;
    private bool isCallConfirm;
	
	public DefenceUpgradedMenu()
	{
	
	}

    protected override void Enable()
	{		
		okButton.inputAction += HandleinputAction;
       background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		okButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == okButton)
			{
				CloseSelf();
			}
		}
	}

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as DefenceUpgradedMenuParams;

        List<PlaceableDef> newPlaceables = param.placeables;

        // Only the first placeable is inspected, so the list must hold at least one entry. Its
        // type alone decides whether the gate-device mission event fires.
        if (newPlaceables[0].type == PlaceableInfo.Type.GateDevice)
        {
            ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.GateDeviceUpgraded);
        }

        titleLabel.text = newPlaceables[0].GetInfo().name.ToUpper() + "S UPGRADED!";
		titleLabel.Commit();
		bodyLabel.text = "You have been rewarded with extra generator power, your generators are now level "+newPlaceables[0].displayLevel+".";
		bodyLabel.Commit();

        iconSlotsGrid.Init(param.placeables, PlaceableIcon.Mode.ICON);

        OnOpenComplete();

        yield break;
    }
}
