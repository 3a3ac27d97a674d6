/*
 * Mage tower tab that lists every enchantment the tower holds as a recipe row, followed by one
 * footer row. RefreshDisplay builds the rows on first use, and after that calls Refresh on each
 * row, the footer included.
 */
using UnityEngine;
using System.Collections.Generic;

public class VillageMageTowerRecipesPanel : VillageBuildingPanel {
    
    public GameObject itemPrefab;
    public GameObject footerPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    private void OnEnable() {
        
    }

    private void OnDisable() {
        
    }

    private List<VillageMageTowerRecipesListItemBase> displayItemList = new List<VillageMageTowerRecipesListItemBase>();
    public override void RefreshDisplay() {
        if (displayItemList.Count == 0) {
            Redraw();
        } else {
            RefreshItems();
        }
    }

    public void Redraw() {
        // Uses the mage tower's enchantment list in its stored order.
        List<Client.Data.EnchantmentDef> displayList = Client.ClientManager.client.userData.village.GetMageTower().enchantments;
        
        float gapY = 17;
        float startX = 0;
        float curY = 0;

        displayItemList.ForEach(obj => Destroy(obj.gameObject));
        displayItemList.Clear();

        itemContainer.layer = parentWindow.GetScrollingLayer();
        // Each recipe row sits 17 units below the previous one.
        displayList.ForEach(item => {
            GameObject newItem = Instantiate(itemPrefab) as GameObject;
            newItem.transform.parent = itemContainer.transform;
            newItem.transform.localPosition = new Vector3(startX, curY, 0);
            newItem.transform.localScale = Vector3.one;
            
            VillageMageTowerRecipesListItem itemScript = newItem.GetComponent<VillageMageTowerRecipesListItem>();
            itemScript.Init(item);
            curY -= gapY;
            // Every child, inactive ones included, takes the container's scrolling layer.
            foreach(Transform t in newItem.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.layer = itemContainer.layer;
            }
            displayItemList.Add(itemScript);
        });


        // The footer goes after the last recipe and is added to displayItemList. The list is
        // therefore never empty after a Redraw, and later refreshes reach the footer through the
        // base Refresh.
        GameObject newItem2 = Instantiate(footerPrefab) as GameObject;
        newItem2.transform.parent = itemContainer.transform;
        newItem2.transform.localPosition = new Vector3(startX, curY, 0);
        newItem2.transform.localScale = Vector3.one;

        VillageMageTowerRecipesListItemBase itemScript2 = newItem2.GetComponent<VillageMageTowerRecipesListItemBase>();
        curY -= gapY;
        foreach (Transform t in newItem2.GetComponentsInChildren<Transform>(true)) {
            t.gameObject.layer = itemContainer.layer;
        }
        displayItemList.Add(itemScript2);

        // The depth includes the footer, so three recipes end with curY at -68.
        scrollArea.PostPopulateY(curY);
    }

    private void RefreshItems() {
        displayItemList.ForEach(obj => obj.Refresh());
    }
}
