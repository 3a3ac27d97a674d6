/*
 * A tab bar keyed by training camp view that reports each selection's view through onSelectTab.
 */
using System;
using UnityEngine;
using Client;


using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageTrainingCampTabManager : TabManager {
	
	public Action<VillageTrainingCampTabItem.Type> onSelectTab;
	
	/// <summary>
	/// Uses the first tab tagged with the view, or null when none matches. Every tab must be a
	/// VillageTrainingCampTabItem for the cast.
	/// </summary>
	public void SelectTabByType(VillageTrainingCampTabItem.Type type) {
		SelectTab(tabs.Find(obj => (obj as VillageTrainingCampTabItem).type == type));
	}
	
	
	/// <summary>
	/// The base selection runs before listeners receive the chosen view.
	/// </summary>
	protected override void SelectTab(TabItem tabItem) {
		
		base.SelectTab(tabItem);
		
		if(onSelectTab != null) {
			onSelectTab((tabItem as VillageTrainingCampTabItem).type);
		}
	}
}
