/*
 * Standalone inventory window around an InventoryStandalonePanel. The panel reports a chosen item
 * action through OnDo, which stores it and may close the window. The stored action reaches the
 * caller's onDo only in FinaliseDestroy, after the window has begun tearing down. If OnDo runs
 * more than once, only the last choice is delivered.
 */
using UnityEngine;
using System.Collections;

public class InventoryStandaloneMenu : Window2 {
	public InputElement closeButton;
	public InventoryStandalonePanel inventoryPanel;

	private InventoryStandaloneMenuParams param;

	/// <summary>
	/// Set only by OnDo; it stops FinaliseDestroy from calling back when nothing was chosen.
	/// </summary>
	private bool isDo;
	private ItemDefMenu.Action doAction;
	private Client.Data.ItemDef doItemDef;

	public InventoryStandaloneMenu() {
	}
	
	protected override void Enable() {
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			}
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as InventoryStandaloneMenuParams;

		inventoryPanel.Init(this, param.itemMode, OnDo, param.ignoreItems);
		OnOpenComplete();
		
		yield break;
	}

	public void OnDo(ItemDefMenu.Action action, Client.Data.ItemDef itemDef) {
		isDo = true;
		doAction = action;
		doItemDef = itemDef;

		// When isAutoClose is false, the window stays open and the callback waits until the user
		// closes it.
		if (param.isAutoClose) {
			CloseSelf();
		}
	}

	public override void FinaliseDestroy() {
		if (isDo && param.onDo != null) {
			// Runs before base.FinaliseDestroy, while this object's fields can still be read.
			param.onDo(doAction, doItemDef);
		}
		
		base.FinaliseDestroy();
	}
}
