/*
 * Selects event tabs by type and reports each selected tab's type through onSelectTab after the
 * base selection runs.
 */
using UnityEngine;
using System;
using Client;
using Client.Data;

public class EventTabManager : TabManager 
{
	public Action<EventTabItem.Type> onSelectTab;

	public void SelectTabByType(EventTabItem.Type type)
	{
		// Every tab must be an EventTabItem, because the cast throws otherwise.
		EventTabItem tabItem = tabs.Find(obj => ((EventTabItem)obj).type == type) as EventTabItem;
		SelectTab(tabItem);
	}
	
	protected override void SelectTab (TabItem tabItem)
	{
		base.SelectTab (tabItem);
		
		if (onSelectTab != null)
		{
			onSelectTab((tabItem as EventTabItem).type);
		}
	}
}
