/*
 * A tab manager that selects alliance tabs by Type and reports each selection's Type through
 * onSelectTab.
 */
using UnityEngine;

public class AllianceTabManager : TabManager {
	public System.Action<AllianceTabItem.Type> onSelectTab;

	public void SelectTabByType(AllianceTabItem.Type type) {
		SelectTab(tabs.Find(obj => (obj as AllianceTabItem).type == type));
	}

	protected override void SelectTab(TabItem tabItem) {
		base.SelectTab(tabItem);

		// The callback is raised after base.SelectTab returns and receives the selected tab's
		// Type.
		if(onSelectTab != null) onSelectTab((tabItem as AllianceTabItem).type);
	}
}
