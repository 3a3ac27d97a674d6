/*
 * Selects mage tower tabs by type and reports each selection through onSelectTab after the base
 * selection runs.
 */
using System;

public class VillageMageTowerTabManager : TabManager {

    public Action<VillageMageTowerTabItem.Type> onSelectTab;

    public void SelectTabByType(VillageMageTowerTabItem.Type type) {
        // Picks the first tab whose type matches.
        SelectTab(tabs.Find(obj => (obj as VillageMageTowerTabItem).type == type));
    }

    protected override void SelectTab(TabItem tabItem) {
        base.SelectTab(tabItem);
        if (onSelectTab != null) {
            onSelectTab(((tabItem as VillageMageTowerTabItem).type));
        }
    }
}
