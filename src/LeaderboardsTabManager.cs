/*
 * Tags each leaderboard tab with a type and, after the base selection runs, reports the selected
 * tab's type to the onSelectTab callback when one is set.
 */
using System;
using UnityEngine;

public class LeaderboardsTabItem : TabItem
{
	public enum Type
	{
		PLAYERS,
		GUILD,
		PVP,
		MINE
	}
	public Type type;
}

public class LeaderboardsTabManager : TabManager
{
	public Action<LeaderboardsTabItem.Type> onSelectTab;

	public void SelectTabByType( LeaderboardsTabItem.Type type )
	{
		// Casts each tab to LeaderboardsTabItem and selects the first whose type matches.
		SelectTab( tabs.Find( ( TabItem obj ) => ( obj as LeaderboardsTabItem ).type == type ) );
	}

	protected override void SelectTab( TabItem tabItem )
	{
        base.SelectTab(tabItem);
		if( onSelectTab != null )
			onSelectTab( ( tabItem as LeaderboardsTabItem ).type );
	}
}
