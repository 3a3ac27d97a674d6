/*
 * Tab manager that selects tabs by donate type and reports each selected tab's type through
 * onSelectTab.
 */
using UnityEngine;

public class GuildDonatePanelTabManager : TabManager {
    public System.Action<GuildDonatePanelTabItem.Type> onSelectTab;

    public void SelectTabByType(GuildDonatePanelTabItem.Type type){
        SelectTab(tabs.Find ((TabItem obj) => { return (obj as GuildDonatePanelTabItem).type == type; }));
    }

    override protected void SelectTab(TabItem tabItem){
        base.SelectTab(tabItem);
        // The callback fires after the base selection, and only if a listener is attached.
        if(onSelectTab != null){
            onSelectTab((tabItem as GuildDonatePanelTabItem).type);
        }
    }
}
