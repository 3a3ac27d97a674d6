/*
 * Picker window for choosing an item to donate. It passes itself to its inventory panel.
 * SetAttachedItem stores the choice and closes the window, and the caller's onAttach callback runs
 * with that item only once the window is finally destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class GuildDonateMenuParams : Window2Params
{
	/// <summary>
	/// Called with the chosen item from FinaliseDestroy, after the window has closed.
	/// </summary>
	public Action<ItemDef> onAttach;
}
	
public class GuildDonateMenu : Window2
{	
    public InputElement closeButton;

	public GuildDonatePanel inventoryPanel;
	
	private ItemDef attachedItemDef;
	
	private GuildDonateMenuParams param;
	
	protected override void Enable ()
	{
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);

		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);

		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.UP)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as GuildDonateMenuParams;

		inventoryPanel.Init(this);
		
		OnOpenComplete();
		yield break;
	}
	
	public void SetAttachedItem(ItemDef itemDef)
	{
		attachedItemDef = itemDef;
		CloseSelf();
	}

	public override void FinaliseDestroy()
	{
		// Closing without a choice leaves attachedItemDef null, so no callback fires.
		if (param.onAttach != null && attachedItemDef != null)
		{
			param.onAttach( attachedItemDef );
		}

		base.FinaliseDestroy();
	}
}
