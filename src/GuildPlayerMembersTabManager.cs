/*
 * A tab item carries a members or pending type. The tab manager selects a tab by that type and,
 * after the base selection, passes the chosen tab's type to onSelectTab.
 */
using System;
using UnityEngine;

public class GuildPlayerMembersTabItem : TabItem
{
	public enum Type
	{
        MEMBERS = 0,
		PENDING
	}

	public Type type;
}
public class GuildPlayerMembersTabManager : TabManager
{
    public Action<GuildPlayerMembersTabItem.Type> onSelectTab;

	public void SelectTabByType(GuildPlayerMembersTabItem.Type type)
	{
		SelectTab(tabs.Find(obj=>((obj as GuildPlayerMembersTabItem).type == type)));
	}
	protected override void SelectTab (TabItem tabItem)
	{
		base.SelectTab (tabItem);
		if(onSelectTab != null)
		{
			onSelectTab.Invoke((tabItem as GuildPlayerMembersTabItem).type);
		}
	}
}
