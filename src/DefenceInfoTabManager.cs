/*
 * Tab manager that picks tabs by their DefenceInfoTabItem type and passes each selected tab's type
 * to onSelectTab.
 */
using UnityEngine;
using System;

public class DefenceInfoTabManager : TabManager 
{
	public Action<DefenceInfoTabItem.Type> onSelectTab;
		
	public void SelectTabByType(DefenceInfoTabItem.Type type)
	{
		SelectTab(tabs.Find(new Predicate<TabItem>(delegate(TabItem obj) {
			return (obj as DefenceInfoTabItem).type == type;
		})));
	}
	
	protected override void SelectTab(TabItem tabItem)
	{
		base.SelectTab (tabItem);
		if(onSelectTab != null)
		{
			// The cast assumes every tab in the list is a DefenceInfoTabItem.
			onSelectTab((tabItem as DefenceInfoTabItem).type);
		}
	}
}
