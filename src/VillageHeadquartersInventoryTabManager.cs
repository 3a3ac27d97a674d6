using UnityEngine;
using Client.Data.Codex;

/// <summary>
/// A tab manager whose tabs are all VillageHeadquartersInventoryTabItem. After the base class
/// selects a tab, it reports that tab's item type through onSelectTab. SelectTabByType picks the
/// first tab whose type matches.
/// </summary>
public class VillageHeadquartersInventoryTabManager : TabManager {

	public System.Action<ItemInfo.Type> onSelectTab;

	public void SelectTabByType ( ItemInfo.Type type ) {
		SelectTab(tabs.Find(obj => (obj as VillageHeadquartersInventoryTabItem).type == type));
	}

    protected override void SelectTab (TabItem tabItem) {
		base.SelectTab(tabItem);

		// Selecting a tab with no listener attached only changes the tab.
		if (onSelectTab != null) {
			onSelectTab((tabItem as VillageHeadquartersInventoryTabItem).type);
		}
	}
}
