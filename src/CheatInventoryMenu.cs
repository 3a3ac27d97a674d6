/*
 * A menu that lets the player browse every codex item in three groups (weapons, armour, and junk
 * or usable items) and add the shown one directly to the local inventory. On open, the codex list
 * is split into three lists, and a zero-step scroll sets each label. Left and right buttons step
 * the matching index with wrap-around. The info button builds an ItemDef holding that item's id,
 * adds it to the user's inventory and posts an item notification. All buttons and the background
 * go through one handler.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class CheatInventoryMenu : Window2
{
	public InputElement closeButton;

	public InputElement weaponLeftButton;
	public InputElement weaponRightButton;
	public tk2dTextMesh weaponInfoLabel;
	public InputElement weaponInfoButton;

	public InputElement armourLeftButton;
	public InputElement armourRightButton;
	public tk2dTextMesh armourInfoLabel;
	public InputElement armourInfoButton;

	public InputElement itemLeftButton;
	public InputElement itemRightButton;
	public tk2dTextMesh itemInfoLabel;
	public InputElement itemInfoButton;

	/// <summary>
	/// These indexes persist across openings and are pulled back into range by the wrap check on
	/// the next scroll.
	/// </summary>
	private int weaponIndex;
	private int armourIndex;
	private int itemIndex;

	/// <summary>
	/// Replaced on each open by fresh FindAll results.
	/// </summary>
	private List<ItemInfo> weapons = new List<ItemInfo>();
	private List<ItemInfo> armours = new List<ItemInfo>();
	private List<ItemInfo> items = new List<ItemInfo>();

	// Set up variables and event listeners to ensure the input works and can close
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;

		weaponLeftButton.inputAction += HandleinputAction;
		weaponRightButton.inputAction += HandleinputAction;
		weaponInfoButton.inputAction += HandleinputAction;

		armourLeftButton.inputAction += HandleinputAction;
		armourRightButton.inputAction += HandleinputAction;
		armourInfoButton.inputAction += HandleinputAction;
		
		itemLeftButton.inputAction += HandleinputAction;
		itemRightButton.inputAction += HandleinputAction;
		itemInfoButton.inputAction += HandleinputAction;

		background.inputAction += HandleinputAction;
	}
	
	// Release the variables and event listeners, so you don't get any errors
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;

		weaponLeftButton.inputAction -= HandleinputAction;
		weaponRightButton.inputAction -= HandleinputAction;
		weaponInfoButton.inputAction -= HandleinputAction;
		
		armourLeftButton.inputAction -= HandleinputAction;
		armourRightButton.inputAction -= HandleinputAction;
		armourInfoButton.inputAction -= HandleinputAction;
		
		itemLeftButton.inputAction -= HandleinputAction;
		itemRightButton.inputAction -= HandleinputAction;
		itemInfoButton.inputAction -= HandleinputAction;

		background.inputAction -= HandleinputAction;
	}
	
	// handles what happens when you click on handled elements. 
	private void HandleinputAction( InputElement element, InputElement.InputAction action, IInput input)
	{
		// Runs for every action on any registered element, including actions other than DOWN.
		GlobalCameraInputHandler.CancelAllInputs();

		if(action == InputElement.InputAction.DOWN)
		{
			if(element == closeButton)
				CloseSelf();

			else if(element == weaponLeftButton)
				ScrollWeapons(-1);
			else if(element == weaponRightButton)
				ScrollWeapons(1);
			else if(element == weaponInfoButton)
				GiveMeWeapon();
			
			else if(element == armourLeftButton)
				ScrollArmours(-1);
			else if(element == armourRightButton)
				ScrollArmours(1);
			else if(element == armourInfoButton)
				GiveMeArmour();
			
			else if(element == itemLeftButton)
				ScrollItems(-1);
			else if(element == itemRightButton)
				ScrollItems(1);
			else if(element == itemInfoButton)
				GiveMeItem();
		}
	}

	/// <summary>
	/// Wraps around: stepping -1 from 0 gives Count-1, and stepping +1 from the last gives 0. For
	/// example, with 5 weapons, index 4 plus 1 gives 0. A change of 0 just refreshes the label. The
	/// list must be non-empty for the lookup to find an entry.
	/// </summary>
	private void ScrollWeapons(int change)
	{
		weaponIndex += change;

		if(weaponIndex < 0)
		{
			weaponIndex = weapons.Count - 1;
		}
		else if(weaponIndex >= weapons.Count)
		{
			weaponIndex = 0;
		}

		// The label shows the upper-cased name, and Commit applies the text change to the mesh.
		weaponInfoLabel.text = weapons[weaponIndex].name.ToUpper();
		weaponInfoLabel.Commit();
	}

	/// <summary>
	/// Only itemId is set on the new ItemDef. No server request is sent from this method, and the
	/// notification is stamped with the current UTC time.
	/// </summary>
	private void GiveMeWeapon()
	{
		ItemInfo itemInfo = weapons[weaponIndex];
		
		ItemDef itemDef = new ItemDef();
		itemDef.itemId = itemInfo.id;
		
		ClientManager.client.userData.inventory.AddItem(itemDef);
		GameNotificationManager.instance.AddNotification(new GameNotification() { type = GameNotification.Type.Item, message = "Acquired " + itemInfo.name + "!", item = itemDef, date = MongoDate.NowUTC });
	}

	/// <summary>
	/// Applies the same wrap rule as ScrollWeapons to the armour list.
	/// </summary>
	private void ScrollArmours(int change)
	{
		armourIndex += change;
		
		if(armourIndex < 0)
		{
			armourIndex = armours.Count - 1;
		}
		else if(armourIndex >= armours.Count)
		{
			armourIndex = 0;
		}
		
		armourInfoLabel.text = armours[armourIndex].name.ToUpper();
		armourInfoLabel.Commit();
	}

	/// <summary>
	/// Same flow as GiveMeWeapon, using the armour list and index.
	/// </summary>
	private void GiveMeArmour()
	{
		ItemInfo itemInfo = armours[armourIndex];
		
		ItemDef itemDef = new ItemDef();
		itemDef.itemId = itemInfo.id;
		
		ClientManager.client.userData.inventory.AddItem(itemDef);
		GameNotificationManager.instance.AddNotification(new GameNotification() { type = GameNotification.Type.Item, message = "Acquired " + itemInfo.name + "!", item = itemDef, date = MongoDate.NowUTC });
	}

	/// <summary>
	/// Applies the same wrap rule as ScrollWeapons to the combined junk and usable list.
	/// </summary>
	private void ScrollItems(int change)
	{
		itemIndex += change;
		
		if(itemIndex < 0)
		{
			itemIndex = items.Count - 1;
		}
		else if(itemIndex >= items.Count)
		{
			itemIndex = 0;
		}
		
		itemInfoLabel.text = items[itemIndex].name.ToUpper();
		itemInfoLabel.Commit();
	}

	/// <summary>
	/// Same flow as GiveMeWeapon, using the item list and index.
	/// </summary>
	private void GiveMeItem()
	{
		ItemInfo itemInfo = items[itemIndex];
		
		ItemDef itemDef = new ItemDef();
		itemDef.itemId = itemInfo.id;
		
		ClientManager.client.userData.inventory.AddItem(itemDef);
		GameNotificationManager.instance.AddNotification(new GameNotification() { type = GameNotification.Type.Item, message = "Acquired " + itemInfo.name + "!", item = itemDef, date = MongoDate.NowUTC });
	}

	// process the open animation
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// Junk and Usable share the third list. Items of any other type appear in none of the
		// three.
		List<ItemInfo> allItems = CodexItems.instance.GetAllItems();
		weapons = allItems.FindAll(obj => obj.type == ItemInfo.Type.Weapon);
		armours = allItems.FindAll(obj => obj.type == ItemInfo.Type.Armour);
		items = allItems.FindAll(obj => obj.type == ItemInfo.Type.Junk || obj.type == ItemInfo.Type.Usable);

		// Zero-step scrolls reset out-of-range indexes to 0 and set all three labels before
		// OnOpenComplete.
		ScrollWeapons(0);
		ScrollArmours(0);
		ScrollItems(0);
		
		OnOpenComplete();
		yield break;
	}
}
