/*
 * Tab manager for the equip panel. It lets a tab be chosen by category and reports every selection
 * through onSelectTab, passing that tab's category after the base selection has run.
 */
using System;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class MyProfileEquipTabManager : TabManager
{
    public Action<MyProfileEquipTabItem.Type> onSelectTab;

    public void SelectTabByType(MyProfileEquipTabItem.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as MyProfileEquipTabItem).type == type));
    }

    protected override void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);
        if (onSelectTab != null)
        {
            onSelectTab((tabItem as MyProfileEquipTabItem).type);
        }
    }
}
