/*
 * A tab that carries the item category it selects.
 */
using UnityEngine;
using Client;
using System;

public class VillageStorehouseInventoryTabItem : TabItem {
	
	public Client.Data.Codex.ItemInfo.Type type;
}
