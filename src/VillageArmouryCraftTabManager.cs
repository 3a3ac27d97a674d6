/*
 * Tab manager for the armoury craft list: selecting a tab, directly or by its Type, passes that
 * tab's Type to the onSelectTab listener when one is set.
 */
using UnityEngine;
using System;
using Client;

public class VillageArmouryCraftTabManager : TabManager
{
    public Action<VillageArmouryCraftTabItem.Type> onSelectTab;

    public void SelectTabByType(VillageArmouryCraftTabItem.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as VillageArmouryCraftTabItem).type == type));
    }

    override protected void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);

        if(onSelectTab != null)
        {
            onSelectTab((tabItem as VillageArmouryCraftTabItem).type);
        }
    }
}
