using UnityEngine;
using Client.Data.Codex;

/// <summary>
/// A tab that records which inventory item type it lists.
/// </summary>
public class VillageHeadquartersInventoryTabItem : TabItem {

	public ItemInfo.Type	type;
}
