/*
 * Parameters for an item window: the item, the mode, and callbacks for an action and for added
 * items.
 */
using UnityEngine;

public class ItemDefMenuParams : Window2Params {
	public Client.Data.ItemDef itemDef;
	public ItemDefMenu.Mode mode;
	public System.Action<ItemDefMenu.Action, Client.Data.ItemDef> doFunc;
	public System.Action<System.Collections.Generic.List<Client.Data.ItemDef>> onAddItemsFunc;

	public ItemDefMenuParams() {
	}
}
