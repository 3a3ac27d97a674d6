/*
 * Defines the top-level guild tabs (info, members, chat, options, quests) and a manager that finds
 * a tab by type and, after the base selection, passes the chosen tab's type to onSelectTab.
 */
using System;
using UnityEngine;

public class GuildPlayerTabItem : TabItem
{
	public enum Type
	{
		INFO,
		MEMBERS,
		CHAT,
		OPTIONS,
        QUESTS
	}

	public Type type;
}
public class GuildPlayerTabManager : TabManager
{
	public System.Action<GuildPlayerTabItem.Type> onSelectTab;

	public void SelectTabByType(GuildPlayerTabItem.Type type)
	{
		SelectTab(tabs.Find(obj=>((obj as GuildPlayerTabItem).type == type)));
	}
	protected override void SelectTab (TabItem tabItem)
	{
		base.SelectTab (tabItem);
		if(onSelectTab != null)
		{
			onSelectTab.Invoke((tabItem as GuildPlayerTabItem).type);
		}
	}
}
