/*
 * Shows one expedition reward in a popup: either a troop that levelled up, which gets only an OK
 * button, or a caught item, which can be sold for gold when it is a defence the player can't keep.
 * ProcessOpen stores the params and calls Refresh, which picks the mode and sets itemInfo.
 * SellItem then uses that itemInfo and param.itemDef for the price, the gold command and the
 * notification. It either redraws for the next unit of the stack or closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class ExpeditionBonusItemMenu : Window2
{
	public tk2dTextMesh itemLabel;
	public tk2dTextMesh descriptionLabel;
	public UICurrencyText sellPrice;
	public InputElement sellButton;
	public InputElement okButton;
	public InventoryItemIcon itemIcon;
	public UnitIndIcon unitIcon;

	private ExpeditionBonusItemMenuParams param;
	private ItemInfo itemInfo;

	private string keepError = string.Empty;

	public ExpeditionBonusItemMenu()
	{
	}

	protected override void Enable()
	{
		// Background taps are subscribed too, but HandleinputAction ignores every element except
		// the sell and OK buttons, so tapping outside does not close this popup.
		sellButton.inputAction += HandleinputAction;
		okButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		sellButton.inputAction -= HandleinputAction;
		okButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == sellButton)
			{
				this.SellItem(false, false, 1);
                // Stores on the params a close callback that reprocesses inventory stacks. It is
                // assigned after SellItem has run, including the path where SellItem has already
                // called CloseSelf.
                param.closeFunc = new Action(() => { Client.ClientManager.client.userData.inventory.ReprocessItemStacks(); });
            }
			else if (element == okButton)
			{
				CloseSelf();
			}
		}
	}

	private void SellItem( bool ignoreGoldCheck, bool isIgnoreEquipCheck, int amount)
    {
        // Gold is itemInfo's price times amount. The sell button always passes 1, so one tap sells
        // a single unit.
        int sellGoldAmount = itemInfo.sellPrice * amount;
        ClientManager.client.userData.SubmitCommand(new CollectGoldCommand() { amount = sellGoldAmount, log = "Gained " + sellGoldAmount + " from selling " + amount + " " + itemInfo.name });
        NotifySell(amount);
        if (param.onSell != null)
        {
            param.onSell();
        }
        // With amount 1 the window stays open only while more than one unit remains: a stack of 3
        // drops to 2 and is redrawn, while a stack of 1 closes the window. The decrement is always
        // 1, not amount.
        if (param.itemDef.amount > amount)
        {
            param.itemDef.amount -= 1;
            Refresh();
        }
        else
        {
            this.CloseSelf();
        }
    }

    private void NotifySell(int amount)
    {
        string message = string.Empty;
        // Sold versus Discarded is chosen by the item definition's own GetSellPrice, not by the
        // itemInfo price used for the gold. The message shows this value as it is, not multiplied
        // by amount.
        int sellPrice = param.itemDef.GetSellPrice();
        if (sellPrice > 0)
        {
            message = "Sold " + amount + " " + ((amount == 1) ? itemInfo.name : itemInfo.plural) + " for " + sellPrice + " Gold";
        }
        else
        {
            message = "Discarded " + amount + " " + ((amount == 1) ? itemInfo.name : itemInfo.plural);
        }

        GameNotificationManager.instance.AddNotification(new GameNotification()
        {
            type = GameNotification.Type.Gold,
            date = MongoDate.NowUTC,
            message = message
        });
    }

    private void Refresh()
	{
		// Everything optional is hidden first, so each Refresh starts from a blank layout and
		// turns on only the controls for the current mode.
		itemIcon.gameObject.SetActive(false);
		unitIcon.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
		sellButton.gameObject.SetActive(false);
		sellPrice.gameObject.SetActive(false);

		if (param.troop != null)
		{
			itemLabel.text = param.troop.name + " levelled up!";
			descriptionLabel.text = param.troop.name + " became stronger on this quest and is now level " + param.troop.displayLevel;

			// Troop mode also fills itemInfo, from the codex item tied to the unit type, so the
			// field has a value in this mode too.
			this.itemInfo = CodexItems.instance.GetItem(UnitInfo.GetItemIdByType(param.troop.type));

			unitIcon.gameObject.SetActive(true);
			unitIcon.Init(param.troop, UnitIndIcon.Mode.ICON);
			okButton.gameObject.SetActive(true);
		}
		else if (param.itemDef != null)
		{
			itemInfo = param.itemDef.GetInfo();
			itemLabel.text = itemInfo.name;

			itemIcon.gameObject.SetActive(true);
			itemIcon.Init(InventoryItemIcon.Mode.ICON, param.itemDef, ItemDefMenu.Mode.ICON);

			bool isShowSellButton = false;
			// Only consumable defences can be sold here. One that ItemDef.CanKeep accepts gets a
			// keep message and an OK button; otherwise the sell button and price appear. Any other
			// item shows its description with OK.
			if(param.itemDef.IsConsumableDefence())
			{
				if (ItemDef.CanKeep(param.itemDef))
				{
					descriptionLabel.text = "You caught a " + itemInfo.name + ". It will be placed on your mine to help protect your gold.";
				}
				else
				{
					isShowSellButton = true;
					descriptionLabel.text = "You caught a " + itemInfo.name + ". You already have a better dragon so you can sell it.";
				}
			}
			else
			{
				descriptionLabel.text = itemInfo.description;
			}

			if(isShowSellButton)
			{
				sellPrice.UpdateValue(itemInfo.sellPrice);
				sellPrice.gameObject.SetActive(true);
				sellButton.gameObject.SetActive(true);
			}
			else
			{
				okButton.gameObject.SetActive(true);
			}
		}

		// tk2d text meshes need Commit before text changes are applied.
		itemLabel.Commit();
		descriptionLabel.Commit();
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// Params arrive as the base type and are cast. Refresh reads them, so they must be stored
		// before it runs.
		param = parameters as ExpeditionBonusItemMenuParams;
		Refresh();
        OnOpenComplete();
        yield break;
    }

    public override void FinaliseDestroy()
    {
        base.FinaliseDestroy();

    }
}
