/*
 * Tab manager that reports each selected tab's placeable category through onSelectTab.
 * SelectTabByType picks the first tab whose category matches and goes through the same SelectTab
 * path.
 */
using UnityEngine;
using System;
using Client;

public class VillageArchitectPlaceablesTabManager : TabManager
{
    public Action<Client.Data.Codex.PlaceableInfo.Category> onSelectTab;

    public void SelectTabByType(Client.Data.Codex.PlaceableInfo.Category category)
    {
        SelectTab(tabs.Find(obj => (obj as VillageArchitectPlaceablesTabItem).category == category));
    }

    override protected void SelectTab(TabItem tabItem)
    {
        base.SelectTab(tabItem);

        if(onSelectTab != null)
        {
            onSelectTab((tabItem as VillageArchitectPlaceablesTabItem).category);
        }
    }
}
