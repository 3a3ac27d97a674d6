/*
 * Selects tabs by guild info type and forwards each selected tab's type to onSelectTab when a
 * listener is set.
 */
using UnityEngine;

public class GuildInfoTabManager : TabManager {
    public System.Action<GuildInfoTabItem.Type> onSelectTab;

    public void SelectTabByType(GuildInfoTabItem.Type type){
        SelectTab(tabs.Find ((TabItem obj) => { return (obj as GuildInfoTabItem).type == type; }));
    }

    override protected void SelectTab(TabItem tabItem){
        base.SelectTab(tabItem);
        if(onSelectTab != null){
            onSelectTab((tabItem as GuildInfoTabItem).type);
        }
    }
}
