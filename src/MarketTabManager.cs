/*
 * Market tabs carry a category type, and MarketTabManager selects tabs by that type and reports
 * every selection's type to onSelectTab.
 */
using UnityEngine;
using System;

public class MarketTabItem : TabItem
{
	public enum Type
	{
		CRYSTAL,
		GEAR,
		USABLES,
		PLANTS,
        GIFT_CODE
	}
	public MarketTabItem.Type type;
}

public class MarketTabManager : TabManager
{
	public Action<MarketTabItem.Type> onSelectTab;

	public void SelectTabByType(MarketTabItem.Type type) {
		this.SelectTab(this.tabs.Find(delegate(TabItem obj) {
			return (obj as MarketTabItem).type == type;
		}));
	}

	protected override void SelectTab (TabItem tabItem)
	{
		base.SelectTab (tabItem);
		if(this.onSelectTab != null) {
            // Runs after the base class has handled the selection.
            this.onSelectTab.Invoke((tabItem as MarketTabItem).type);
		}
	}
}
