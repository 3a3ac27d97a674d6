/*
 * Shows a scrollable window with one row per village building, using a separate row prefab for
 * buildings in the Plants category. Opening the window stores its parameters, rebuilds every row,
 * reports that opening is complete, then starts a coroutine that refreshes all rows once a second
 * until closing stops it. Rows are stacked downward at a fixed spacing, and the final offset is
 * passed to the scroll area. The hint type in the parameters decides which building row, if any,
 * gets a hint arrow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class VillageBuildingListMenuParams : Window2Params {
    /// <summary>
    /// Read by DrawBuildings to choose whether the armoury or headquarters row gets a hint arrow,
    /// and copied onto each non-plant row.
    /// </summary>
    public HintArrow.Type hintType;
}

public class VillageBuildingListMenu : Window2 {
    
    public InputElement closeButton;
    public GameObject itemPrefab;
    public GameObject plantItemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    
    /// <summary>
    /// Set in ProcessOpen before DrawBuildings runs, because DrawBuildings reads param.hintType
    /// from it.
    /// </summary>
    VillageBuildingListMenuParams param;

    List<VillageBuildingListDetailedItem> buildingItemList = new List<VillageBuildingListDetailedItem>();
    List<VillagePlantListDetailedItem> plantItemList = new List<VillagePlantListDetailedItem>();
    
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        // While an enabled hint arrow targets a different element, input here is ignored so that
        // only the hinted element responds.
        if(GlobalAssetManager.GetInstance().hintArrow.isEnabled && GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
        {
            return;
        }
        
        if(action == InputElement.InputAction.CLICK)
        {
            if(element == closeButton)
            {
                CloseSelf();
            }
        }
    }
    
    /// <summary>
    /// Passes the window's click state to every row so that rows block or accept input together
    /// with the window.
    /// </summary>
    protected override void SetClickEnabled (bool isEnabled)
    {
        base.SetClickEnabled (isEnabled);
        
        buildingItemList.ForEach(obj => { obj.SetEnabled(isEnabled); });
        plantItemList.ForEach(obj => { obj.SetEnabled(isEnabled); });
    }
    
    private void DrawBuildings()
    {
        // Each row sits 19 units below the previous one, so the third row is placed at y = -38.
        float gapY = 19f;
        float startX = 0f;
        float curY = 0;

        // destroy old
        buildingItemList.ForEach(obj => { Destroy(obj.gameObject); });
        buildingItemList.Clear();
        plantItemList.ForEach(obj => { Destroy(obj.gameObject); });
        plantItemList.Clear();
        // The container's layer is set first because every child of each new row copies it below.
        itemContainer.layer = GetScrollingLayer();
        
        ClientManager.client.userData.village.buildings.ForEach(building => {
            
            bool isPlant = building.GetInfo().category == Client.Data.Codex.VillageBuildingInfo.Category.Plants;
            GameObject item = Instantiate(isPlant ? plantItemPrefab : itemPrefab) as GameObject;
            item.transform.parent = itemContainer.transform;
            item.transform.localPosition = new Vector3(startX, curY, 0f);
            // The scale is reset after reparenting so that rows keep their prefab size inside the
            // container.
            item.transform.localScale = Vector3.one;
            
            if (isPlant)
            {
                VillagePlantListDetailedItem plant = item.GetComponent<VillagePlantListDetailedItem>();
                plant.Init(building);
                curY -= gapY;
                // Passing true also reaches inactive children, so hidden parts of the row are
                // drawn on the scrolling layer when they are shown.
                foreach (Transform trans in item.GetComponentsInChildren<Transform>(true)) {
                    trans.gameObject.layer = itemContainer.layer;
                }
                plantItemList.Add(plant);
                // Returning from the lambda ends only this building's pass, so plant rows skip the
                // hint arrow logic.
                return;
            }

            VillageBuildingListDetailedItem script = item.GetComponent<VillageBuildingListDetailedItem>();    
            script.Init(building);
            
            curY -= gapY;
            
            foreach (Transform trans in item.GetComponentsInChildren<Transform>(true)) {
                trans.gameObject.layer = itemContainer.layer;
            }
            
            buildingItemList.Add(script);
            
            // Passes the window's hint type on to the row.
            script.hintType = param.hintType;

            if(building.id == Client.Data.Codex.VillageBuildingIDs.ARMOURY)
            {
                // The armoury arrow also appears when exactly one mission has been completed,
                // whatever the hint type.
                if(param.hintType == HintArrow.Type.ARMOURY_CRAFT || param.hintType == HintArrow.Type.ARMOURY_CRAFT_COMMON_CHAINMAIL || ClientManager.client.userData.missions.missionsCompleted.Count == 1)
                    GlobalAssetManager.GetInstance().ShowHintArrow(script.inputElement,
                                                                   0.2f,
                                                                   script.transform, 
                                                                   HintArrow.Rotation.LEFT,
                                                                   new Vector3(90, -12, 0),
                                                                   Vector3.one,
                                                                   Vector3.one);
            }
            else if(param.hintType == HintArrow.Type.UPGRADE_HEADQUARTERS && building.id == Client.Data.Codex.VillageBuildingIDs.HEADQUARTERS)
            {
                GlobalAssetManager.GetInstance().ShowHintArrow(script.inputElement,
                                                                   0.2f,
                                                                   script.transform, 
                                                                   HintArrow.Rotation.LEFT,
                                                                   new Vector3(90, -12, 0),
                                                                   Vector3.one,
                                                                   Vector3.one);
            }
        });
        
        // curY is now minus the total height, so five rows give -95 for the scroll area's vertical
        // extent.
        scrollArea.PostPopulateY(curY);
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as VillageBuildingListMenuParams;

        DrawBuildings();
        
        OnOpenComplete();
        
        // Started by name so that ProcessClose can stop it with the same string.
        StartCoroutine("CheckUpdate");
        
        yield break;
    }

    /// <summary>
    /// Loops without end, so it runs until ProcessClose stops it and refreshes every row once a
    /// second.
    /// </summary>
    IEnumerator CheckUpdate()
    {
        while(true)
        {
            yield return new WaitForSeconds(1f);
            buildingItemList.ForEach(obj => { obj.Refresh(); });
            plantItemList.ForEach(obj => { obj.Refresh(); });
        }
    }
    
    protected override IEnumerator ProcessClose ()
    {
        StopCoroutine("CheckUpdate");
        // The coroutine is stopped first so that no refresh runs on rows while the base class
        // closes the window.
        return base.ProcessClose ();
    }
}
