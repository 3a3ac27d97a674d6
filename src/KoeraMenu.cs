/*
 * Shows a simple window that acts on clicks only from the close button; ProcessOpen just signals
 * completion. CalculateHelp picks one hint text by priority: a full gold mine in region "a" first,
 * then an empty arms slot, then an empty hands slot, then active missions. When none applies, the
 * text stays empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class KoeraMenu : Window2
{
	public tk2dTextMesh titleLabel;

	public tk2dTextMesh subLabel;

	public InputElement closeButton;

	public InputElement openButton;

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
		if (action == InputElement.InputAction.CLICK)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		OnOpenComplete();
		yield break;
	}

	private void CalculateHelp()
	{
		string text = string.Empty;
		// GetPercentGoldFull is compared as a fraction, so 1f or more counts as full.
		if (ClientManager.client.userData.defences.GetDefenceByRegion("a").GetPercentGoldFull() >= 1f)
		{
			text = "Your Gold mine is full, collect your Gold!";
		}
		else if (ClientManager.client.userData.profile.hero.armsId == -1)
		{
			text = ((!ClientManager.client.userData.inventory.HasArmour(ArmourItemInfo.Type.Arms)) ? "You haven't got any Armour for your arms yet. Head over to the Armour to craft some." : "You've got some Arms armour you haven't equipped yet. Every little helps!");
		}
		else if (ClientManager.client.userData.profile.hero.handsId == -1)
		{
			text = ((!ClientManager.client.userData.inventory.HasArmour(ArmourItemInfo.Type.Hands)) ? "It looks like you could use some hand protection. Head over to the Armour to craft some gloves." : "Aren't your hands getting a little cold? Equip those gloves you've got!");
		}
		else if (ClientManager.client.userData.missions.activeMissions.Count > 0)
		{
			text = "We need your help, check your Quests!";
		}
	}
}
