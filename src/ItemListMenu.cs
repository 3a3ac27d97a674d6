/*
 * Shows the player's inventory items in a list filtered by a FilterType, minus the items already
 * in the caller's existingItems, and offers a way to the market. ProcessOpen stores the
 * ItemListMenuParams, and Refresh then builds the filtered list and hands it to itemListPanel
 * together with itemMode and onDo. The market button closes this window and opens MarketMenu,
 * whose close callback reopens this menu with the same parameters, so the player comes back to the
 * same selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class ItemListMenu : Window2
{
	public enum FilterType
	{
		ALL = 0,
		USABLE = 1,
		EXPEDITION_SEND = 2
	}

	public InputElement closeButton;

	public ItemListPanel itemListPanel;

	public InputElement marketButton;

	public tk2dTextMesh messageLabel;

	private ItemListMenuParams param;

	private bool isDo;

	private ItemDefMenu.Action doAction;

	private ItemDef doItemDef;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		marketButton.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		marketButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While a tutorial hint arrow targets some other element, every input here is ignored, so
		// only the highlighted control responds.
		if ((bool)GlobalAssetManager.GetInstance().hintArrow.targetInput && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}
		if (action == InputElement.InputAction.CLICK)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == marketButton)
			{
				// The close callback is registered before CloseSelf so the market opens once this
				// window has closed; the nested closeFunc copies each field of param into new
				// params so the list reopens with the same filter, mode, callback and existing
				// items.
				SetCloseFunc(delegate
				{
					WindowManager2.GetInstance().OpenWindowOverlay<MarketMenu>(new MarketMenuParams
					{
						source = "Loadout",
						closeFunc = delegate
						{
							WindowManager2.GetInstance().OpenWindowOverlay<ItemListMenu>(new ItemListMenuParams
							{
								filterType = param.filterType,
								isAutoClose = param.isAutoClose,
								isShowMarket = param.isShowMarket,
								itemMode = param.itemMode,
								onDo = param.onDo,
								existingItems = param.existingItems
							});
						}
					});
				});
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as ItemListMenuParams;
		marketButton.gameObject.SetActive(param.isShowMarket);
		Refresh();
		// One-time tutorial hint, shown only when the caller passed existing items, the panel
		// built at least one icon, the hasFirstItem flag is still 0 and the level id is below 3;
		// the flag is set to 1 right after, so it never shows again.
		if (param.existingItems.Count > 0 && itemListPanel.GetItemIcons().Count > 0 && PlayerPrefs.GetInt("hasFirstItem", 0) == 0 && ClientManager.client.userData.resources.xpStatus.currentLevel.id < 3)
		{
			GlobalAssetManager.GetInstance().ShowHintArrow(itemListPanel.GetItemIcons()[0].inputElement, HintArrow.DELAY, itemListPanel.GetItemIcons()[0].transform, HintArrow.Rotation.LEFT, new Vector3(16f, 0f, 0f), new Vector3(2f, 0f, 0f), Vector3.one);
			PlayerPrefs.SetInt("hasFirstItem", 1);
		}
		OnOpenComplete();
		yield break;
	}

	private void Refresh()
	{
		ClientManager.client.userData.inventory.CreateTemporaryItems();
		List<ItemDef> list = new List<ItemDef>();
		switch (param.filterType)
		{
		case FilterType.ALL:
			// For ALL the list is temporaryItems itself rather than a new list, so the RemoveAt
			// below removes from the inventory's temporaryItems; the other filters get new lists
			// from FindAll.
			list = ClientManager.client.userData.inventory.temporaryItems;
			break;
		case FilterType.USABLE:
			list = ClientManager.client.userData.inventory.temporaryItems.FindAll((ItemDef obj) => obj.GetInfo().type == ItemInfo.Type.Usable);
			break;
		case FilterType.EXPEDITION_SEND:
			list = ClientManager.client.userData.inventory.temporaryItems.FindAll((ItemDef obj) => !ClientManager.client.userData.profile.hero.HasEquipped(obj));
			list.RemoveAll((ItemDef obj) => obj.IsLootSack() || obj.IsGiftPack());
			break;
		}
		// Each non-null existing item uses up one unit of the first list entry with the same
		// itemId, and that entry is removed once its amount reaches 0. Example: a potion with
		// amount 3 and two potions in existingItems leaves amount 1; a third would remove it.
		for (int num = param.existingItems.Count - 1; num >= 0; num--)
		{
			if (param.existingItems[num] == null)
			{
				continue;
			}
			for (int i = 0; i < list.Count; i++)
			{
				ItemDef itemDef = list[i];
				if (itemDef.itemId == param.existingItems[num].itemId)
				{
					itemDef.amount--;
					if (itemDef.amount <= 0)
					{
						list.RemoveAt(i);
					}
					break;
				}
			}
		}
		itemListPanel.Init(this, list, param.itemMode, param.onDo);
		// When the list is empty, the message mentions crafting only if the village has an
		// apothecary.
		if (list.Count > 0)
		{
			messageLabel.text = string.Empty;
		}
		else if (ClientManager.client.userData.village.GetApothecary() != null)
		{
			messageLabel.text = "You don't have any items to use in battle!\nYou can buy some at VelriRa Market or craft them in your Laboratory.";
		}
		else
		{
			messageLabel.text = "You don't have any items to use in battle!\nYou can buy some at VelriRa Market.";
		}
		messageLabel.Commit();
	}

	protected override IEnumerator ProcessClose()
	{
		return base.ProcessClose();
	}
}
