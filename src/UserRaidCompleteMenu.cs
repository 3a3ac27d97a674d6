/*
 * Shows the result screen after a camp raid. It fills the title, subtitle, the two side names, and
 * the gold and trophy labels from a UserRaidCompleteMenuParams report, then lays out one scroll
 * row per troop pair. ProcessOpen stores the params and calls Refresh once. Refresh rebuilds the
 * whole row list each time, destroying the rows from any earlier call first. Clicking the map
 * button loads the "Map" scene; the background is also subscribed, but its clicks do nothing here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserRaidCompleteMenu : Window2 {
    
    public InputElement mapButton;
    
    public GameObject goldInfo;
    public GameObject trophiesInfo;
    public tk2dTextMesh goldLabel;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh subtitleLabel;
    public tk2dTextMesh attackerLabel;
    public tk2dTextMesh defenderLabel;
    public tk2dTextMesh trophiesLabel;

    public GameObject itemContainer;
    public GameObject itemPrefab;
    public ScrollArea scrollArea;

    /// <summary>
    /// Rows created by Refresh, kept so the next Refresh can destroy them before building new ones.
    /// </summary>
    List<UserRaidCompleteTroopListItem> displayItemList = new List<UserRaidCompleteTroopListItem>();
    UserRaidCompleteMenuParams param;

    protected override void Enable()
    {
        background.inputAction += HandleinputAction;
        mapButton.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        background.inputAction -= HandleinputAction;
        mapButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if(action == InputElement.InputAction.CLICK)
        {
            if(element == mapButton)
            {
                SceneLoader.GetInstance().LoadScene("Map");
            }
        }
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // The as cast gives null for any other params type, and Refresh reads param.report right
        // away, so callers must pass UserRaidCompleteMenuParams.
        param = parameters as UserRaidCompleteMenuParams;
        Refresh();
        OnOpenComplete();
        yield break;
    }

    private void Refresh()
    {
        // wasRaided is tested first; otherwise a Retreated finish picks the retreat title and any
        // other finish type picks the loss title.
        titleLabel.text = param.report.wasRaided ? "YOU WERE VICTORIOUS!" : param.report.finishType == Client.Data.Codex.CampRaidReport.FinishType.Retreated ? "OH NO! YOU RETREATED!" : "OH NO! YOU LOST!";
        titleLabel.Commit();
        // This is not the same test as the title: Completed picks the all-defeated text, and every
        // other non-raided finish, Retreated included, gets the pulled-out text.
        subtitleLabel.text = param.report.wasRaided ? "Your troops raided the village and looted:" : param.report.finishType == Client.Data.Codex.CampRaidReport.FinishType.Completed ? "Your troops were all defeated and you lost:" : "You pulled a few troops out safely, but you still lost:";
        subtitleLabel.Commit();
        
        attackerLabel.text = param.report.attacker;
        attackerLabel.Commit();
        defenderLabel.text = param.report.defender;
        defenderLabel.Commit();
        
        // The gold block shows only for a raid, though its label is filled either way.
        goldInfo.SetActive(param.report.wasRaided);
        goldLabel.text = param.report.goldLoot.ToString();
        goldLabel.Commit();
        
        if(param.report.wasRaided)
            trophiesLabel.text = param.report.trophies.ToString();
        else
        {
            // With the gold block hidden, the trophy block is moved to x 0 in its parent and its
            // count gets a leading minus, so trophies 12 shows as "-12".
            Vector3 p = trophiesInfo.transform.localPosition;
            p.x = 0;
            trophiesInfo.transform.localPosition = p;
            trophiesLabel.text = "-" + param.report.trophies.ToString();
        }
        trophiesLabel.Commit();
        
        foreach(var item in displayItemList)
        {
            Destroy(item.gameObject);
        }
        displayItemList.Clear();

        float gapY = 13;
        float startX = 0f;
        float curY = 0;
        
        int initCount = 0;
        
        int indexCount = 0;
        itemContainer.layer = GetScrollingLayer();
        
        List<UnitIndDef> attUnits = new List<UnitIndDef>();
        List<UnitIndDef> defUnits = new List<UnitIndDef>();
        
        foreach(var troop in param.report.attTroops) {
            
            UnitIndDef newTroop = troop;
            
            // UnitIndDef can be set to null below, so it is a reference type and this sets
            // isKilled on the report's own troop object. A troop counts as killed when any entry
            // in the killed list has the same id.
            if(param.report.attTroopsKilled.Exists(obj => obj.id == troop.id))
                newTroop.isKilled = true;
                
            attUnits.Add(newTroop);
        }
        
        foreach(var troop in param.report.defTroops) {
            UnitIndDef newTroop = troop;
            if(param.report.defTroopsKilled.Exists(obj => obj.id == troop.id))
                newTroop.isKilled = true;
            defUnits.Add(newTroop);
        }
        
        // Rows pair the two lists by index, so the longer list sets the count: 5 attTroops and 3
        // defTroops give 5 rows, with rows 3 and 4 getting null as troop2.
        int numRows = Mathf.Max(attUnits.Count, defUnits.Count);
        int count = 0;
        
        for(int i=0;i < numRows;i++) {
            
            GameObject item = Instantiate(itemPrefab) as GameObject;
            item.transform.parent = itemContainer.transform;
            // Each row sits gapY below the one before it: 0, -13, -26 and so on.
            item.transform.localPosition = new Vector3(startX, curY, 0f);
            item.transform.localScale = Vector3.one;
            
            UserRaidCompleteTroopListItem script = item.GetComponent<UserRaidCompleteTroopListItem>();
            UnitIndDef troop1 = null;
            UnitIndDef troop2 = null;
            if(i < attUnits.Count)
                troop1 = attUnits[i];
            if(i < defUnits.Count)
                troop2 = defUnits[i];
                
            script.Init(troop1, troop2);
            curY -= gapY;
            
            // Every child, inactive ones included, takes the container's layer, which was set from
            // GetScrollingLayer.
            foreach (Transform trans in item.GetComponentsInChildren<Transform>(true)) {
                trans.gameObject.layer = itemContainer.layer;
            }
            
            displayItemList.Add(script);
            
            count++;
        }
        
        // curY ends at -13 times the row count, for example -65 for 5 rows, and is passed to the
        // scroll area after the rows are built.
        scrollArea.PostPopulateY(curY);
    }
}
