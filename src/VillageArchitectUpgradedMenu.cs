/*
 * Shows the window after the architect is built or upgraded. The title depends on whether the
 * current level is 0, and the grid lists, in VIEW mode, the placeables that the current level
 * makes new. ProcessOpen then calls VerifyLevelNotification with that level before OnOpenComplete.
 * Only an OK click closes the window; background clicks reach the handler but are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class VillageArchitectUpgradedMenuParams : Window2Params {
}

public class VillageArchitectUpgradedMenu : Window2 {

    public PlaceableIconSlotsGrid iconSlotsGrid;
    public tk2dTextMesh titleLabel;
    public InputElement okButton;

    bool isCallConfirm = false;
    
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
    
    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if(action == InputElement.InputAction.CLICK)
        {
            if(element == okButton)
            {
                CloseSelf();
            }
        }
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // Level 0 gets the complete title, and any other level gets the upgraded one.
        if(ClientManager.client.userData.village.GetArchitect().level == 0)
        {
            titleLabel.text = "ARCHITECT COMPLETE!";
        }
        else
        {
            titleLabel.text = "ARCHITECT UPGRADED!";
        }
        
        titleLabel.Commit();
        
        List<PlaceableDef> newPlaceables = ClientManager.client.userData.village.GetArchitect().GetNewPlaceablesFromCurrentLevel();
        
        iconSlotsGrid.Init(newPlaceables, PlaceableIcon.Mode.VIEW);
        ClientManager.client.userData.village.GetArchitect().VerifyLevelNotification(ClientManager.client.userData.village.GetArchitect().level);
        OnOpenComplete();
        
        yield break;
    }
}
