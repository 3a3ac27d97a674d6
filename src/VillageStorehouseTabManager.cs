/*
 * A tab bar keyed by storehouse view that reports each selection's view through onSelectTab.
 */
using System;
using UnityEngine;
using Client;

using Client.Data;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseTabManager : TabManager {
	
	public Action<VillageStorehouseTabItem.Type> onSelectTab;
	
	/// <summary>
	/// Uses the first tab tagged with the view; Find returns null when no tab matches. Every tab
	/// must be a VillageStorehouseTabItem for the cast.
	/// </summary>
	public void SelectTabByType(VillageStorehouseTabItem.Type type) {
		SelectTab(tabs.Find(obj => (obj as VillageStorehouseTabItem).type == type));
	}
	
	/// <summary>
	/// The base selection runs before listeners are told which view was chosen.
	/// </summary>
	protected override void SelectTab(TabItem tabItem) {
		
		base.SelectTab(tabItem);
		
		if(onSelectTab != null) {
			onSelectTab((tabItem as VillageStorehouseTabItem).type);
		}
	}
}
