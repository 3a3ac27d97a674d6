/*
 * A tab manager whose tabs are all VillageHeadquartersEquipTabItem. After the base class selects a
 * tab, it reports the chosen category through onSelectTab. SelectTabByType picks the first tab
 * whose type matches.
 */
using UnityEngine;

public class VillageHeadquartersEquipTabManager : TabManager {

	public System.Action<VillageHeadquartersEquipTabItem.Type> onSelectTab;

	public void SelectTabByType ( VillageHeadquartersEquipTabItem.Type type ) {
		SelectTab(tabs.Find(obj => (obj as VillageHeadquartersEquipTabItem).type == type));
	}

    protected override void SelectTab (TabItem tabItem) {
		base.SelectTab(tabItem);

		// Selecting a tab with no listener attached only changes the tab.
		if (onSelectTab != null) {
			onSelectTab(( tabItem as VillageHeadquartersEquipTabItem).type);
		}
	}
}
