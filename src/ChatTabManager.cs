/*
 * Adds type-based selection to the tab manager and reports each selected tab's room type through
 * onSelectTab.
 */
using UnityEngine;
using Client.Data;
using System;
using Client.Data.Codex;

public class ChatTabManager : TabManager {

	public Action<ChatRoomType> onSelectTab;

	public void SelectTabByType(ChatRoomType type) {
		// Find picks the first tab whose type matches.
		SelectTab(tabs.Find(obj => ((obj as ChatTabItem).type == type)));
	}

	protected override void SelectTab(TabItem tabItem) {
		base.SelectTab(tabItem);
		if(onSelectTab != null) {
			onSelectTab((tabItem as ChatTabItem).type);
		}
	}
}
