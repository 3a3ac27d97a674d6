/*
 * Extends the tab manager so that selecting a tab, directly or by its type, raises onSelectTab
 * with that tab's type.
 */
using UnityEngine;

public class VillageApothecaryCreateTabManager : TabManager
{
	public System.Action<VillageApothecaryCreateTabItem.Type> onSelectTab;
	
	public void SelectTabByType(VillageApothecaryCreateTabItem.Type type)
	{
		SelectTab(tabs.Find(delegate(TabItem obj) {
			return (obj as VillageApothecaryCreateTabItem).type == type;
		}));
	}
	
	protected override void SelectTab(TabItem tabItem)
	{
		base.SelectTab(tabItem);
		
		if(onSelectTab != null)
		{
			onSelectTab((tabItem as VillageApothecaryCreateTabItem).type);
		}
	}
}
