/*
 * Tab manager for the architect window's sections: selecting a tab, directly or by its Type,
 * passes that tab's Type to any onSelectTab listener.
 */
using UnityEngine;
using System;
using Client;

public class VillageArchitectTabManager : TabManager
{
    public Action<VillageArchitectTabItem.Type> onSelectTab;

    public void SelectTabByType(VillageArchitectTabItem.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as VillageArchitectTabItem).type == type));
    }

    override protected void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);

        if(onSelectTab != null)
        {
            onSelectTab((tabItem as VillageArchitectTabItem).type);
        }
    }
}
