/*
 * Tab manager for the profile window's sections. It lets a tab be chosen by section type and
 * reports every selection through onSelectTab with that tab's type after the base selection has
 * run.
 */
using System;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class MyProfileTabManager : TabManager
{
    public Action<MyProfileTabItem.Type> onSelectTab;

    public void SelectTabByType(MyProfileTabItem.Type type)
    {
        SelectTab(tabs.Find(obj => (obj as MyProfileTabItem).type == type));
    }

    protected override void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);
        if (onSelectTab != null)
        {
            onSelectTab((tabItem as MyProfileTabItem).type);
        }
    }
}
