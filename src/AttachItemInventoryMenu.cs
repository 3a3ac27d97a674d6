/*
 * Lets the player pick an item from an inventory panel and hands the choice to the caller's
 * onAttach callback. ProcessOpen passes this menu to the panel, which can call SetAttachedItem to
 * store a choice and close the window. FinaliseDestroy then invokes onAttach with whatever was
 * stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using Callback = System.Action<Client.FreezerRequest>;

public class AttachItemInventoryMenuParams : Window2Params 
{
	public System.Action<ItemDef> onAttach;
}

public class AttachItemInventoryMenu : Window2 
{
	public InputElement closeButton;
	public AttachItemInventoryPanel inventoryPanel;

	private ItemDef attachedItemDef;
	private AttachItemInventoryMenuParams param;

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
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{					
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as AttachItemInventoryMenuParams;
		inventoryPanel.Init(this);
		OnOpenComplete();
		yield break;
	}

	/// <summary>
	/// This is public so that the panel given this menu in ProcessOpen can report the pick, which
	/// also closes the window.
	/// </summary>
	public void SetAttachedItem(ItemDef itemDef)
	{
		this.attachedItemDef = itemDef;
		CloseSelf();
	}
	
	public override void FinaliseDestroy() 
	{
		// Closing with the close button leaves attachedItemDef null, so onAttach still runs but
		// receives null.
		if (param.onAttach != null)
		{
			param.onAttach(attachedItemDef);
		}
		base.FinaliseDestroy();
	}
}
