/*
 * Lets apothecary tabs be picked by their Type and reports each selection, as that Type, to an
 * optional listener after the base class has switched tabs.
 */
using UnityEngine;

public class VillageApothecaryTabManager : TabManager 
{
	public System.Action<VillageApothecaryTabItem.Type> onSelectTab;
	
	public void SelectTabByType(VillageApothecaryTabItem.Type type)
	{
		SelectTab(tabs.Find(obj => (obj as VillageApothecaryTabItem).type == type));
	}
	
	protected override void SelectTab(TabItem tabItem)
	{
		base.SelectTab(tabItem);
		
		if (onSelectTab != null)
		{
			onSelectTab((tabItem as VillageApothecaryTabItem).type);		
		}
	}
}
