/*
 * Shows the troop types held in the training camp as item icons with counts, and reports the icon
 * the player acts on. Refresh builds one ItemDef for each camp occupant group: itemId comes from
 * the unit type, amount from the group size, and damage holds the barracks display level. It then
 * takes away the units listed in existingUnits and passes the list to the panel. The recruit
 * button opens TroopsMenu, and that menu's close callback reopens this one as an overlay with the
 * same parameters.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TroopListMenuParams : Window2Params {
    public ItemDefMenu.Mode itemMode;
    public Action<ItemDefMenu.Action,Client.Data.ItemDef> onDo;
    public bool isShowRecruit;
    /// <summary>
    /// Item ids with one entry per unit already taken; each entry lowers the matching icon's amount
    /// by one.
    /// </summary>
    public List<int> existingUnits = new List<int>();
    public bool isAutoClose = true;
}
public class TroopListMenu : Window2 {
    public InputElement closeButton;
    public TroopListPanel unitListPanel;
    public InputElement recruitButton;
    public tk2dTextMesh messageLabel;
    private TroopListMenuParams param;
    private bool isDo;
    private ItemDefMenu.Action doAction;
    private Client.Data.ItemDef doItemDef;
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
        if(action == InputElement.InputAction.CLICK) {
            if(element == this.closeButton) {
                this.CloseSelf();
            }
            else if(element == this.recruitButton) {
                ((WindowManager2)WindowManager2.GetInstance()).OpenWindow<TroopsMenu>(new Window2Params{
                    closeFunc = delegate  {
                        ((WindowManager2)WindowManager2.GetInstance()).OpenWindowOverlay<TroopListMenu>(new TroopListMenuParams{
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
        this.param = parameters as TroopListMenuParams;
        this.recruitButton.gameObject.SetActive(this.param.isShowRecruit);
        this.Refresh();
        base.OnOpenComplete();
        yield break;
    }
    private void Refresh() {
        List<Client.Data.ItemDef> unitIconList = new List<Client.Data.ItemDef>();
        Client.Data.TrainingCampDef campDef = Client.ClientManager.client.userData.village.GetTrainingCamp();
        // With no training camp the list stays empty and the empty-state message is shown.
        if(campDef != null) {
            Client.Data.BarracksDef barracksDef = Client.ClientManager.client.userData.village.GetBarracks();
            campDef.occupants.ForEach(delegate (Client.Data.UnitCollectionDef obj) {
                // Without barracks the level stored in damage defaults to 1; otherwise it is the
                // barracks display level for that unit type.
                int num = 1;
                if(barracksDef != null) {
                    num = barracksDef.GetUnitState(obj.unitDef.type).displayLevel;
                }
                Client.Data.ItemDef itemDef = new Client.Data.ItemDef{
                    itemId = Client.Data.Codex.UnitInfo.GetItemIdByType(obj.unitDef.type),
                    amount = obj.amount,
                    damage = num
                };
                unitIconList.Add(itemDef);
            });
        }
        // For each id in existingUnits, working from the end, every icon with that itemId has its
        // amount lowered, and an icon is removed once its amount reaches zero; for example, ids
        // [7,7] against an icon with amount 2 take it to 1, then 0, and remove it.
        for(int i = this.param.existingUnits.Count - 1;i >= 0;i--) {
            for(int j = 0;j < unitIconList.Count;j++) {
                Client.Data.ItemDef existingItemDef = unitIconList[j];
                if(existingItemDef.itemId == this.param.existingUnits[i]) {
                    existingItemDef.amount--;
                    if(existingItemDef.amount <= 0) {
                        unitIconList.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        // The panel gets this window, the filtered icons, the item mode and OnDo as the callback
        // for icon actions.
        this.unitListPanel.Init(this,unitIconList,this.param.itemMode,this.OnDo);
        if(unitIconList.Count > 0) {
            this.messageLabel.text = string.Empty;
        }
        else {
            this.messageLabel.text = "You don\'t have any more troops!\nRecruit some at your Barracks";
        }
        this.messageLabel.Commit();
    }
    private void OnDo(ItemDefMenu.Action action,Client.Data.ItemDef itemDef) {
        // The panel is disabled before the caller's onDo runs, so the action is forwarded with the
        // list no longer active.
        this.unitListPanel.Disable();
        if(this.param.onDo != null) {
            this.param.onDo(action,itemDef);
        }
    }
}
