/*
 * Options for opening the standalone inventory, including the item mode and a callback for the
 * chosen action.
 */
using UnityEngine;

public class InventoryStandaloneMenuParams : Window2Params {
	public ItemDefMenu.Mode itemMode;
	public System.Action<ItemDefMenu.Action, Client.Data.ItemDef> onDo;
	public bool isAutoClose;
	/// <summary>
	/// Starts as an empty list, so the panel gets a non-null list unless a caller sets it to null.
	/// </summary>
	public System.Collections.Generic.List<Client.Data.ItemDef> ignoreItems = new System.Collections.Generic.List<Client.Data.ItemDef>();

	public InventoryStandaloneMenuParams() {
	}
}
