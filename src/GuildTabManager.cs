/*
 * Selects tabs by guild section type and forwards each selected tab's type to onSelectTab when a
 * listener is set.
 */
using UnityEngine;

public class GuildTabManager : TabManager {
    public System.Action<GuildTabItem.Type> onSelectTab;

    public void SelectTabByType(GuildTabItem.Type type){
        SelectTab(tabs.Find ((TabItem obj) => { return (obj as GuildTabItem).type == type; }));
    }

    override protected void SelectTab(TabItem tabItem){
        base.SelectTab(tabItem);
        if(onSelectTab != null){
            onSelectTab((tabItem as GuildTabItem).type);
        }
    }
}
