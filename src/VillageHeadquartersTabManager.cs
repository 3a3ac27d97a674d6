using UnityEngine;

/// <summary>
/// A tab manager whose tabs are all VillageHeadquartersTabItem. After the base class selects a tab,
/// it reports the chosen page through onSelectTab. SelectTabByType picks the first tab whose type
/// matches.
/// </summary>
public class VillageHeadquartersTabManager : TabManager {

	public System.Action<VillageHeadquartersTabItem.Type> onSelectTab;

	public void SelectTabByType ( VillageHeadquartersTabItem.Type type ) {
		SelectTab(tabs.Find(obj => (obj as VillageHeadquartersTabItem).type == type));
	}

    protected override void SelectTab(TabItem tabItem) {
		base.SelectTab(tabItem);
		
		// Selecting a tab with no listener attached only changes the tab.
		if (onSelectTab != null) {
			onSelectTab((tabItem as VillageHeadquartersTabItem).type);
		}
	}
}
