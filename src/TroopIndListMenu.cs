/*
 * Lists individual troops from the training camp in a scrolling column and reports the one the
 * player acts on as an item definition. Refresh rebuilds the rows when the window opens and again
 * whenever it regains focus. It skips troops whose ids are in existingUnits and sorts the rest
 * from highest level down. The recruit button opens the barracks recruit panel, and that panel's
 * close callback reopens this menu as an overlay with the same parameters. OnDo wraps the chosen
 * troop's id in an ItemDef and forwards it to the caller's onDo.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TroopIndListMenuParams : Window2Params {
    public ItemDefMenu.Mode itemMode;
    public Action<ItemDefMenu.Action,Client.Data.ItemDef> onDo;
    public bool isShowRecruit;
    /// <summary>
    /// Troop ids to leave out of the list; the same list instance is handed to the menu reopened
    /// after recruiting.
    /// </summary>
    public List<int> existingUnits = new List<int>();
    public bool isAutoClose = true;
}
public class TroopIndListMenu : Window2 {
    public InputElement closeButton;
    public TroopIndListPanel unitListPanel;
    public InputElement recruitButton;
    public tk2dTextMesh messageLabel;
    public GameObject itemContainer;
    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    private TroopIndListMenuParams param;
    private bool isDo;
    private ItemDefMenu.Action doAction;
    private Client.Data.ItemDef doItemDef;
    /// <summary>
    /// Rows currently on screen; Refresh destroys and clears them first, so rows do not pile up
    /// when focus returns.
    /// </summary>
    private List<TroopIndListItem> displayItemList = new List<TroopIndListItem>();
    protected override void Enable() {
        this.closeButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.recruitButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
    }
    protected override void Disable() {
        this.closeButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.recruitButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
    }
    private void HandleinputAction(InputElement element,InputElement.InputAction action,IInput input) {
        // The background is also wired to this handler, but only close and recruit clicks do
        // anything.
        if(action == InputElement.InputAction.CLICK) {
            if(element == this.closeButton) {
                this.CloseSelf();
            }
            else if(element == this.recruitButton) {
                ((WindowManager2)WindowManager2.GetInstance()).OpenWindow<VillageBarracksMenu>(new VillageBarracksMenuParams{
                    initPanelType = VillageBarracksTabItem.Type.RECRUIT,
                    closeFunc = delegate  {
                        ((WindowManager2)WindowManager2.GetInstance()).OpenWindowOverlay<TroopIndListMenu>(new TroopIndListMenuParams{
                            isAutoClose = this.param.isAutoClose,
                            isShowRecruit = this.param.isShowRecruit,
                            itemMode = this.param.itemMode,
                            onDo = this.param.onDo,
                            existingUnits = this.param.existingUnits
                        });
                    }
                });
            }
        }
    }
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        this.param = parameters as TroopIndListMenuParams;
        this.recruitButton.gameObject.SetActive(this.param.isShowRecruit);
        this.Refresh();
        base.OnOpenComplete();
        yield break;
    }
    private void Refresh() {
        foreach(TroopIndListItem item in this.displayItemList) {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        this.displayItemList.Clear();
        // Rows are stacked 13 units apart starting at y 0; three troops sit at 0, -13 and -26, y
        // ends at -39, and the extra margin below brings it to -52.
        float itemYmargin = 13f;
        float x = 0f;
        float y = 0f;
        int selectedIndex = -1;
        int itemsDisplayed = 0;
        this.itemContainer.layer = this.GetScrollingLayer();
        List<UnitIndDef> troops = Client.ClientManager.client.userData.village.GetTrainingCamp().GetTroops();
        troops.Sort(delegate (UnitIndDef unit1,UnitIndDef unit2) {
            // Comparing unit2 to unit1 gives descending order, so the highest-level troops are
            // listed first.
            return unit2.level.CompareTo(unit1.level);
        });
        foreach(UnitIndDef troop in troops) {
            UnitIndDef unitIndDef = troop;
            // Exists does a linear scan of existingUnits for each troop, testing the troop's id.
            if(this.param.existingUnits.Exists((int obj) => {
                return obj == unitIndDef.id;
            })) {
                continue;
            }
            GameObject tmpItemObj = UnityEngine.Object.Instantiate(this.itemPrefab) as GameObject;
            tmpItemObj.transform.parent = this.itemContainer.transform;
            tmpItemObj.transform.localPosition = new Vector3(x,y,0f);
            tmpItemObj.transform.localScale = Vector3.one;
            TroopIndListItem tmpItem = tmpItemObj.GetComponent<TroopIndListItem>();
            // Each row calls back into OnDo with its troop when the player acts on it.
            tmpItem.Init(unitIndDef,this.OnDo);
            y -= itemYmargin;
            // Passing true includes inactive children, so hidden parts of a row also move to the
            // container's scrolling layer.
            Transform[] array = tmpItemObj.GetComponentsInChildren<Transform>(true);
            for(int i = 0;i < array.Length;i++) {
                UnityEngine.Transform t = array[i];
                t.gameObject.layer = this.itemContainer.layer;
            }
            this.displayItemList.Add(tmpItem);
            itemsDisplayed++;
        }
        y -= itemYmargin;
        // The final negative y, including one extra margin, is handed to the scroll area after all
        // rows are placed.
        this.scrollArea.PostPopulateY(y);
        if(itemsDisplayed > 0) {
            this.messageLabel.text = string.Empty;
        }
        else {
            // The empty-state text appears when every troop was filtered out or the camp has none.
            this.messageLabel.text = "You don\'t have any more troops!\nRecruit some at your Barracks";
        }
        this.messageLabel.Commit();
    }
    private void OnDo(ItemDefMenu.Action action,UnitIndDef unitIndDef) {
        // The troop is sent as an ItemDef with a fixed itemId, and the troop's id is carried in
        // the damage field, so receivers must read damage as the troop id.
        Client.Data.ItemDef itemDef = new Client.Data.ItemDef{
            itemId = 139,
            damage = unitIndDef.id
        };
        if(this.param.onDo != null) {
            this.param.onDo(action,itemDef);
        }
    }
    public override void GainFocus() {
        // Rebuilding here picks up troops recruited in a window that was opened over this one.
        base.GainFocus();
        this.Refresh();
    }
}
