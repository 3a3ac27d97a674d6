/*
 * Tab manager for the inventory panel. It lets a tab be chosen by item category and reports every
 * selection through onSelectTab with that tab's category once the base selection has run.
 */
using System;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class MyProfileInventoryTabManager : TabManager
{
    public Action<ItemInfo.Type> onSelectTab;

    public void SelectTabByType(ItemInfo.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as MyProfileInventoryTabItem).type == type));
    }

    protected override void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);
        if (onSelectTab != null)
        {
            onSelectTab((tabItem as MyProfileInventoryTabItem).type);
        }
    }
}
