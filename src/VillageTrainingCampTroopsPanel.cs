/*
 * Lists the troops in the village training camp, highest level first, one row per troop in a
 * single scrolling column, with a camp capacity line and a raid warning. RefreshDisplay rebuilds
 * the rows when none exist and otherwise refreshes them in place. Any training camp status change
 * forces a full Redraw through the handler registered in OnEnable. The barracks button opens the
 * barracks menu on its recruit tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class VillageTrainingCampTroopsPanel : VillageBuildingPanel 
{
    public GameObject itemPrefab;
    public ScrollArea scrollArea;

    public GameObject itemContainer;

    public tk2dTextMesh emptyLabel;
    public InputElement barracksButton;
    public tk2dTextMesh campLabel;
    public tk2dTextMesh warningLabel;

    private List<VillageTrainingCampTroopsListItem> displayItemList = new List<VillageTrainingCampTroopsListItem>();
    private PlaceableDef placeableDef;

    private void OnEnable() 
    {
        Client.ClientManager.client.userData.village.GetTrainingCamp().OnStatusChange += HandleOnStatusChange;
        barracksButton.inputAction += HandleinputAction;
    }

    private void OnDisable()
    {
        Client.ClientManager.client.userData.village.GetTrainingCamp().OnStatusChange -= HandleOnStatusChange;
        barracksButton.inputAction -= HandleinputAction;
    }

    private void HandleOnStatusChange(Client.Data.VillageBuildingStatusChange obj)
    {
        Redraw();
    }

    private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.UP)
        {
            if (element == barracksButton)
            {
				GoToBarracks();
			}
		}
	}
	
	private void GoToBarracks()
    {
        WindowManager2.GetInstance().OpenWindow<VillageBarracksMenu>(new VillageBarracksMenuParams { initPanelType = VillageBarracksTabItem.Type.RECRUIT });
	}

    public override void RefreshDisplay()
    {
        if (displayItemList.Count == 0)
            Redraw();
        else RefreshItems();

        Client.Data.TrainingCampDef trainingCamp = Client.ClientManager.client.userData.village.GetTrainingCamp();

        // For 12 troops in a camp of capacity 20 this reads "CAMP: 12/20 troops".
        campLabel.text = "CAMP: " + trainingCamp.GetTotalTroops() + "/" + trainingCamp.GetCapacity() + " troops";
        campLabel.Commit();

        warningLabel.gameObject.SetActive(false);

        // The warning appears only when the village has no shield and the troop count has reached
        // the raid camp limit; e.g. with a limit of 5, five troops in an unshielded village show
        // it.
        if (!Client.ClientManager.client.userData.stats.IsVillageShielded() && trainingCamp.GetTroops().Count >= Client.Data.Codex.CodexVillage.instance.GetRaidCampLimit())
        {
 			warningLabel.gameObject.SetActive(true);
  			warningLabel.text = "Warning: Other players can find your village as you have " + Client.Data.Codex.CodexVillage.instance.GetRaidCampLimit() + " or more troops!";
  			warningLabel.Commit();
        }
    }

    public void Redraw()
    {
        displayItemList.ForEach(obj => { GameObject.Destroy(obj.gameObject); });
        displayItemList.Clear();

        List<UnitIndDef> troops = Client.ClientManager.client.userData.village.GetTrainingCamp().GetTroops();

        // Comparing unit2 to unit1 sorts by level in descending order, e.g. levels 2, 5, 3 become
        // 5, 3, 2.
        troops.Sort((UnitIndDef unit1, UnitIndDef unit2) => 
        { 
            return unit2.level.CompareTo(unit1.level);
        });

        // An empty camp shows the empty label and returns before the layout and scroll update;
        // because no rows are added, every later RefreshDisplay calls Redraw again.
        if (troops.Count == 0)
        {
            emptyLabel.gameObject.SetActive(true);
            return;
        }
        else emptyLabel.gameObject.SetActive(false);

        float gapY = 14;
        float startX = 0;

        float curY = 0;

        int rowCount = 0;
        int colCount = 0;

        itemContainer.layer = parentWindow.GetScrollingLayer();

        troops.ForEach(item =>
        {
            GameObject newItemGO = Instantiate(itemPrefab) as GameObject;
            newItemGO.transform.parent = itemContainer.transform;
            newItemGO.transform.localPosition = new Vector3(startX, curY, 0);
            newItemGO.transform.localScale = Vector3.one;

            VillageTrainingCampTroopsListItem newItem = newItemGO.GetComponent<VillageTrainingCampTroopsListItem>();
            newItem.Init(item);

            // Rows stack downward 14 apart: three troops sit at y 0, -14 and -28, and curY ends at
            // -42, the total height passed to PostPopulateY.
            curY-=gapY;

            foreach (Transform child in newItemGO.GetComponentsInChildren<Transform>(true))
            {
               child.gameObject.layer =  itemContainer.layer;
            }

            displayItemList.Add(newItem);
        });

        scrollArea.PostPopulateY(curY);
    }

    private void RefreshItems()
    {
        displayItemList.ForEach(obj => { obj.Refresh(); });
    }
}
