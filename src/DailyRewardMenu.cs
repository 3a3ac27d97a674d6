/*
 * Offers the daily loot crate. ProcessOpen reads the reward item id from the profile and, if it is
 * positive, builds a crate ItemDef and shows its name and icon. Open claims the reward on the
 * profile and opens RedeemGiftPackResultMenu for that crate with a reminder message; this window
 * does not close itself there.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using UnityEngine;

public class DailyRewardMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh subLabel;
	
    public InputElement closeButton;
    public InputElement openButton;
    public InventoryItemIcon inventoryItemIcon;
    
    /// <summary>
    /// Null until ProcessOpen finds a reward; OpenCrate does nothing while it is null.
    /// </summary>
    private ItemDef lootCrateItem;
    
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        openButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        openButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
    }
    
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
				CloseSelf();
            }
            else if (element == openButton)
            {
				OpenCrate();
            }
        }
    }

	private void OpenCrate()
    {
        if (lootCrateItem == null) return;
        ClientManager.client.userData.profile.ClaimDailyReward();
        
        RedeemGiftPackResultMenuParams p = new RedeemGiftPackResultMenuParams(){giftPack = lootCrateItem};
        p.message = "Come back in 24 hours for another Loot Crate!".ToUpper();
        WindowManager2.GetInstance().OpenWindow<RedeemGiftPackResultMenu>(p);
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        int itemId = ClientManager.client.userData.profile.GetDailyReward();
        if(itemId > 0)
        {
            // damage gets a random int from 0 to 9999998, because UnityEngine.Random.Range
            // excludes the upper bound for ints.
            lootCrateItem = new ItemDef(){itemId = itemId, damage = Random.Range(0, 9999999) };
            subLabel.text = lootCrateItem.GetInfo().name;
            inventoryItemIcon.Init(InventoryItemIcon.Mode.DEFAULT, lootCrateItem, ItemDefMenu.Mode.ICON);
        }
        else
        {
            // An id of 0 or less means there is no crate: no item is built and no icon is set.
            subLabel.text = "Come back soon!";
        }
        subLabel.Commit();
        OnOpenComplete();
        yield break;
    }
}
