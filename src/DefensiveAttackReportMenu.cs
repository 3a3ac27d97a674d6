/*
 * Shows the result of one attack made on the player. ProcessOpen fills the message, the
 * destruction percentage, the resource and XP labels and the item strip from the AttackReport
 * passed in its params. The item strip calls UpdateItem back. Selling an item removes it from the
 * report's own defender item list and redraws the strip. The close button closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportMenuParams : Window2Params
{
	public AttackReport attackReport;
}

public class DefensiveAttackReportMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public tk2dTextMesh percentLabel;
	public UICurrencyText crystalAmount;
	public UICurrencyText goldAmount;
	public UICurrencyText xpAmount;
	public InputElement closeButton;
	public InputElement revengeButton;
	public ItemSlotsHorizontal itemSlots;
	
	private DefensiveAttackReportMenuParams param;

	public DefensiveAttackReportMenu()
	{
	
	}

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

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == revengeButton)
			{
			}			
		}
	}
	
	private void ReturnToMainMenu()
	{
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as DefensiveAttackReportMenuParams;
		
		// Looted reports name the attacker and the region looked up through CodexWorld. Otherwise
		// the text says the defences held. Each string is upper-cased whole.
		if(param.attackReport.wasLooted)
		{
			bodyLabel.text = (param.attackReport.attacker+" looted your "+CodexWorld.instance.GetRegion(param.attackReport.region)+" mine!").ToUpper();
		} else {
			bodyLabel.text = ("Your defences stood firm against an attack from "+param.attackReport.attacker).ToUpper();
		}		
		bodyLabel.Commit();

		percentLabel.text = param.attackReport.percentageDestroyed+"%";
		percentLabel.Commit();

		int crystal = param.attackReport.defenderResult.resources.crystal.GetAmount();
		
		// A zero or negative amount hides the resource label entirely rather than showing 0. XP
		// below is always shown.
		if(crystal > 0)
		{
			crystalAmount.UpdateValue(crystal);
		} else {
			crystalAmount.gameObject.SetActive(false);
		}

		int gold = param.attackReport.defenderResult.resources.gold.GetAmount();
		
		if(gold > 0)
		{
			goldAmount.UpdateValue(gold);
		} else {
			goldAmount.gameObject.SetActive(false);
		}

		xpAmount.UpdateValue(param.attackReport.defenderResult.xp);
		
		RefreshItems();

        OnOpenComplete();

        yield break;
	}
	
	private void RefreshItems()
	{
		itemSlots.Init(param.attackReport.defenderResult.items, ItemDefMenu.Mode.NEW, UpdateItem, false);
	}
	
	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		// Only SELL_ALL changes data, and any other action just redraws the strip. The removal
		// edits the report object itself, so anything else holding the same AttackReport sees the
		// shorter list.
		if(action == ItemDefMenu.Action.SELL_ALL) 
		{
			param.attackReport.defenderResult.items.Remove(itemDef);
		}
		
		RefreshItems();
	}
}
