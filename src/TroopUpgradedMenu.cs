/*
 * Announces that a troop levelled up, showing its name, new display level and icon, and closes
 * when OK is pressed. Opening the window also reports a TroopUpgraded requirement event to
 * missions with the troop's type, level and a count of 1, so each opening counts once toward
 * mission progress.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TroopUpgradedMenuParams : Window2Params {
    public UnitIndDef troop;
}
public class TroopUpgradedMenu : Window2 {
    public UnitIndIcon icon;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel;
    public InputElement okButton;
    private TroopUpgradedMenuParams param;
    private bool isCallConfirm;
    protected override void Enable() {
        this.okButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
    }
    protected override void Disable() {
        this.okButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
    }
    private void HandleinputAction(InputElement element,InputElement.InputAction action,IInput input) {
        // The background is wired to this handler, but only a click on OK closes the window.
        if(action == InputElement.InputAction.CLICK && element == this.okButton) {
            this.CloseSelf();
        }
    }
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        this.param = parameters as TroopUpgradedMenuParams;
        // Mission progress is keyed on the troop's level, while the text below shows displayLevel.
        Client.ClientManager.client.userData.missions.ProgressOnRequirementEvent(Client.Data.Codex.Requirement.Type.TroopUpgraded,this.param.troop.type.ToString(),this.param.troop.level,1);
        this.titleLabel.text = this.param.troop.name.ToUpper() + "\n LEVELLED UP!";
        this.titleLabel.Commit();
        this.descriptionLabel.text = this.param.troop.name + " became stronger on this quest and has been upgraded to level " + this.param.troop.displayLevel + ".";
        this.descriptionLabel.Commit();
        this.icon.Init(this.param.troop,UnitIndIcon.Mode.VIEW);
        base.OnOpenComplete();
        yield break;
    }
}
