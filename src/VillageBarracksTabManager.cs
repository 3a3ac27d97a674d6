/*
 * Tab manager that selects barracks tabs by their type and reports each selection through
 * onSelectTab.
 */
using Client.Data;
using System;

public class VillageBarracksTabManager : TabManager
{
	public Action<VillageBarracksTabItem.Type> onSelectTab;

	public void SelectTabByType (VillageBarracksTabItem.Type type)
	{
		// Picks the first tab whose type matches and sends it through the overridden SelectTab, so
		// the callback fires.
		SelectTab (tabs.Find (delegate (TabItem obj) {
			return (obj as VillageBarracksTabItem).type == type;
		}));
	}

	protected override void SelectTab (TabItem tabItem)
	{
		base.SelectTab (tabItem);
		
		if (onSelectTab != null)
		{
			onSelectTab((tabItem as VillageBarracksTabItem).type);
		}
	}
}
