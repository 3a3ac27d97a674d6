/*
 * A tab bar keyed by item category that reports each selection's category through onSelectTab.
 */
using System;
using UnityEngine;
using Client;

using Client.Data;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseInventoryTabManager : TabManager {
	
	public Action<ItemInfo.Type> onSelectTab;
	
	/// <summary>
	/// Uses the first tab whose category matches; Find returns null when none matches. The cast
	/// assumes every tab is a VillageStorehouseInventoryTabItem.
	/// </summary>
	public void SelectTabByType(ItemInfo.Type type) {
		SelectTab(tabs.Find(obj => (obj as VillageStorehouseInventoryTabItem).type == type));
	}
	
	/// <summary>
	/// The base selection runs first, then listeners receive the selected tab's category.
	/// </summary>
	protected override void SelectTab(TabItem tabItem) {
		
		base.SelectTab(tabItem);
		
		if(onSelectTab != null){
			onSelectTab((tabItem as VillageStorehouseInventoryTabItem).type);
		}
	}
}
