/*
 * Tab manager for the armoury window's sections: selecting a tab, directly or by its Type, passes
 * its Type to any onSelectTab listener.
 */
using UnityEngine;
using System;
using Client;

public class VillageArmouryTabManager : TabManager
{
    public Action<VillageArmouryTabItem.Type> onSelectTab;

    public void SelectTabByType(VillageArmouryTabItem.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as VillageArmouryTabItem).type == type));
    }

    override protected void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);

        if(onSelectTab != null)
        {
            onSelectTab((tabItem as VillageArmouryTabItem).type);
        }
    }
}
