/*
 * Level-up reward window: on open it reads the player's current XP level, shows the rank icon,
 * level number and health gain, and gathers the level's rewards into bonusItems. The item slots
 * show that list, and their callbacks edit it and redraw. Close collects the rewards only when the
 * inventory has room for all of them; otherwise an alert offers a clearing-mode inventory, whose
 * close redraws the slots so the player can try again. Reaching level 2, level 3 or the guild
 * level also shows a dialogue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client;

public class LevelUpMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh subLabel;
	public InputElement closeButton;
	public tk2dTextMesh healthLabel;
	public GenericStatIcon statIcon;
	public ItemSlotsHorizontal itemSlots;
	public Transform attackRankHolder;
	public GameObject attackRank2Prefab;

	/// <summary>
	/// Spawned from attackRank2Prefab in ProcessOpen and parented under attackRankHolder.
	/// </summary>
	private AttackRank2Icon attackRank2Icon;

	private XPLevel xp;

	/// <summary>
	/// Rewards for this level; rebuilt on every open, edited by slot callbacks, and collected as a
	/// whole on close.
	/// </summary>
	private List<ItemDef> bonusItems = new List<ItemDef>();

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Only a press on closeButton acts; background presses reach this handler but are ignored, so
	/// tapping outside does not close the window.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Hack for disabling hint arrow inputs so it doesn't steal focus and break tutorials
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}

		if (action == InputElement.InputAction.PRESSED)
		{
			if (element == closeButton)
			{
				CollectItemsandClose();
			}
		}
	}
	
	/// <summary>
	/// All or nothing: no item is collected unless CheckRoomForItems accepts the whole list. At
	/// level 2 every window is closed rather than just this one.
	/// </summary>
	private void CollectItemsandClose()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		
		if (ClientManager.client.userData.inventory.CheckRoomForItems(bonusItems))
		{
			bonusItems.ForEach(obj => ItemDef.CollectItem(obj,"Level Up bonus items"));
			
			if (ClientManager.client.userData.resources.xpStatus.currentLevel.id == 2)
			{
				WindowManager2.GetInstance().CloseAllWindows();
			}
			else
			{
				CloseSelf();
			}
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() 
			                                                          { 
				title = "HOLD UP",
				message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just got",
				but1Text = "INVENTORY",
				but1Colour = Color.white,
				but1Func = OpenInventory,
				but2Text = "BACK",
				but2Colour = Color.white
			});
		}
	}
	
	private void OpenInventory ()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() 
		                                                         { 
			itemMode = ItemDefMenu.Mode.CLEARING,
			closeFunc = RefreshItems
		});
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		xp = ClientManager.client.userData.resources.xpStatus.currentLevel;
		XPLevelDef rankInfo = CodexGeneral.instance.GetXPRankLevel(ClientManager.client.userData.resources.xpStatus.currentLevel.id);

		// Resetting local position, rotation and scale after parenting puts the icon at the
		// holder's origin whatever the prefab's own transform is.
		attackRank2Icon = (Instantiate(attackRank2Prefab, attackRank2Prefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRank2Icon>();
		attackRank2Icon.gameObject.transform.parent = attackRankHolder;
		attackRank2Icon.gameObject.transform.localPosition = Vector3.zero;
		attackRank2Icon.gameObject.transform.localRotation = Quaternion.identity;
		attackRank2Icon.gameObject.transform.localScale = Vector3.one;
		attackRank2Icon.Init(AttackRank2Icon.Type.BIG, ClientManager.client.userData.resources.xpStatus.currentLevel.id);

		subLabel.text = "HERO LEVEL " + xp.id + "!";
		subLabel.Commit();

		healthLabel.text = string.Empty;
		// Shows the gain over the previous level, e.g. 120 now and 100 before gives "+20"; with no
		// previous level the label stays empty.
		if (ClientManager.client.userData.resources.xpStatus.previousLevel != null)
		{
			healthLabel.text = "+"+(xp.health - ClientManager.client.userData.resources.xpStatus.previousLevel.health);
		}
		healthLabel.Commit();

		GenericStat stat = new GenericStat();
		stat.type = GenericStat.Type.Health;
		statIcon.Init(stat);

		ClientManager.client.userData.resources.VerifyXPNotification(xp.id);

		// Gold and crystal are wrapped as items with fixed ids only when positive, so a zero
		// reward adds no empty slot; the level's own bonus items follow.
		bonusItems = new List<ItemDef> ();
		if (xp.gold > 0)
		{
			bonusItems.Add(new ItemDef(){itemId = 100, amount = xp.gold});
		}
		if (xp.crystal > 0)
		{
			bonusItems.Add(new ItemDef(){itemId = 101, amount = xp.crystal});
		}
		bonusItems.AddRange(xp.bonusItems);

		// Gift packs whose damage is not positive get a value from Unity's integer Random.Range,
		// whose maximum is exclusive.
		foreach(ItemDef item in bonusItems)
		{
		    if(item.IsGiftPack() && item.damage <= 0)
		    {
		        item.damage = UnityEngine.Random.Range(0, 9999999);
		    }
		}

		// Configure item slots
		RefreshItems();

		// Show dialogue if just leveled up to 2
		if (ClientManager.client.userData.resources.xpStatus.currentLevel.id == 2)
		{
			// Once the level 2 dialogue is dismissed, the hint arrow points at the first reward
			// slot.
			DialogueManager.ShowDialogue("L_U2", "OK", ScaleAlignment.CENTER, delegate {
				ShowLootCrateHint();
			});
		}
		
		// Show dialogue if just leveled up to 3
		if (ClientManager.client.userData.resources.xpStatus.currentLevel.id == 3)
		{
			DialogueManager.ShowDialogue("L_U3", "OK", ScaleAlignment.CENTER, delegate {
			});
		}

		// Show dialogue if just reached guild level
		if (ClientManager.client.userData.resources.xpStatus.currentLevel.id == CodexGeneral.instance.minGuildLevel)
		{
			DialogueManager.ShowDialogue("L_U_G", "OK", ScaleAlignment.CENTER, delegate {
				Map.instance.PromptGuilds();
			});
		}

		// Runs without waiting for any dialogue above to be dismissed.
		OnOpenComplete();

		yield break;
	}

	private void ShowLootCrateHint()
	{
		// Indexes icon 0, so the slots need at least one icon when the dialogue is dismissed.
		GlobalAssetManager.GetInstance().ShowHintArrow(itemSlots.GetItemIcons()[0].inputElement, HintArrow.DELAY, itemSlots.GetItemIcons()[0].transform, HintArrow.Rotation.RIGHT, new Vector3(-16f, 0, 0), new Vector3(2f, 0f, 0), Vector3.one);
	}

	private void RefreshItems()
	{
		// Hiding the arrow first means any redraw, including the one after the inventory overlay
		// closes, clears the tutorial hint.
		GlobalAssetManager.GetInstance().HideHintArrow();

		itemSlots.Init(bonusItems, ItemDefMenu.Mode.NEW, UpdateItem, false, OnAddItems);
	}

	private void OnAddItems(List<ItemDef> addItems)
	{
		// Items handed back by the slots join the reward list and are shown at once.
		bonusItems.AddRange(addItems);
		RefreshItems();
	}

	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		// Only SELL_ALL and USE remove the item from the rewards; every action still redraws.
		if (action == ItemDefMenu.Action.SELL_ALL || action == ItemDefMenu.Action.USE)
		{
			bonusItems.Remove(itemDef);
		}

		RefreshItems();
	}
}
