/*
 * Shows the window after the armoury levels up, listing in INFO mode the items its current level
 * makes new. ProcessOpen logs the item count, fills the grid, calls VerifyLevelNotification with
 * the current level and then calls OnOpenComplete. Only the OK button closes the window;
 * background clicks reach the handler but do nothing.
 */
using UnityEngine;
using System.Collections;
using Client;
using System.Collections.Generic;
using Client.Data;

public class VillageArmouryUpgradedMenuParams : Window2Params {
}

public class VillageArmouryUpgradedMenu : Window2 {

    public IconSlotsGrid iconSlotsGrid;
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
        List<ItemDef> newItems = ClientManager.client.userData.village.GetArmoury().GetNewItemFromCurrentLevel();
        Debug.Log("--newItems:" + newItems.Count);
        iconSlotsGrid.Init(newItems, ItemDefMenu.Mode.INFO);
        
        ClientManager.client.userData.village.GetArmoury().VerifyLevelNotification(ClientManager.client.userData.village.GetArmoury().level);
        OnOpenComplete();
        
        yield break;
    }
}
