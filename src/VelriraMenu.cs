/*
 * Shows an advisor character with one hint that depends on the player's state, plus buttons that
 * open the market, news and guardian windows. On open it records the view for tracking, hides any
 * hint arrow, and fills the title, icon and body from codex person 1 and from GetHint. GetHint
 * checks the player's state in a fixed order and returns the first message that applies. Two of
 * its branches also set flags that make the close button prompt the quests or guilds view on the
 * map.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class VelriraMenu : Window2 {
    public InputElement closeButton;
    public InputElement newsButton;
    public InputElement storeButton;
    public InputElement guardianButton;
    public MeshRenderer characterIcon;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh bodyLabel;
    /// <summary>
    /// Set only by GetHint and never cleared in this class; the close button reads it.
    /// </summary>
    private bool isHintQuests;
    private bool isHintGuilds;
    protected override void Enable() {
        this.closeButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.storeButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.newsButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.guardianButton.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction += new InputElement.OnInputAction(this.HandleinputAction);
    }
    protected override void Disable() {
        this.closeButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.storeButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.newsButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.guardianButton.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
        this.background.inputAction -= new InputElement.OnInputAction(this.HandleinputAction);
    }
    private void HandleinputAction(InputElement element,InputElement.InputAction action,IInput input) {
        // While the hint arrow targets some input, clicks on any other element are ignored, so a
        // guided step can only go on through its target.
        if((UnityEngine.Object)GlobalAssetManager.GetInstance().hintArrow.targetInput != (UnityEngine.Object)null && (UnityEngine.Object)GlobalAssetManager.GetInstance().hintArrow.targetInput != (UnityEngine.Object)element) {
            return;
        }
        if(action == InputElement.InputAction.CLICK) {
            if(element == this.closeButton) {
                // If both flags are set, the quests prompt wins and the guilds prompt is skipped.
                if(this.isHintQuests) {
                    Map.instance.PromptCheckQuests();
                }
                else if(this.isHintGuilds) {
                    Map.instance.PromptGuilds();
                }
                this.CloseSelf();
            }
            else if(element == this.storeButton) {
                ((WindowManager2)WindowManager2.GetInstance()).OpenWindow<MarketMenu>();
            }
            else if(element == this.newsButton) {
                ((WindowManager2)WindowManager2.GetInstance()).OpenWindow<NewsMenu>();
            }
            else if(element == this.guardianButton) {
                ((WindowManager2)WindowManager2.GetInstance()).OpenWindow<LorianAllyMenu>();
            }
        }
    }
    private void RefreshHints() {
        Client.Data.Codex.PersonInfo playerPersonInfo = (Client.Data.Codex.PersonInfo)Client.Data.Codex.CodexPersons.instance.GetPerson(1);
        this.titleLabel.text = playerPersonInfo.name.ToUpper();
        this.titleLabel.Commit();
        // Assigning to sharedMaterial changes the texture for every renderer that uses that
        // material; a path that fails to load falls back to the "icon_unknown" resource.
        this.characterIcon.sharedMaterial.mainTexture = Resources.Load(playerPersonInfo.GetIcon()) as Texture2D;
        if((UnityEngine.Object)this.characterIcon.sharedMaterial.mainTexture == (UnityEngine.Object)null) {
            this.characterIcon.sharedMaterial.mainTexture = Resources.Load("icon_unknown") as Texture2D;
        }
        // The material's _Alpha property is set to 1 every time the window is refreshed.
        this.characterIcon.sharedMaterial.SetFloat("_Alpha",1f);
        // The hint text goes through ProcessGameText before it is shown.
        this.bodyLabel.text = StringExtensions.ProcessGameText(this.GetHint());
        this.bodyLabel.Commit();
    }
    /// <summary>
    /// The first matching branch wins, so a player at level 3 who still uses weapon id 400 and also
    /// has an empty slot gets the weapon hint, not the armor hint.
    /// </summary>
    private string GetHint() {
        Client.Data.ItemDef weapon = Client.ClientManager.client.userData.profile.hero.GetWeapon();
        Client.Data.Codex.ItemInfo equippedWeapon = weapon.GetInfo();
        Client.Data.ItemDef helmetDef = Client.ClientManager.client.userData.profile.hero.GetHelmet();
        Client.Data.Codex.ItemInfo helmetItemInfo = weapon.GetInfo();
        // The quests hint appears only when the attack-rank loot count is exactly 1, and it takes
        // priority over every other hint.
        if(Client.ClientManager.client.userData.stats.attackRank.loots == 1) {
            this.isHintQuests = true;
            return "Check your Quests! Try raiding more gold mines to boost your stats and craft better weapons and armor to help us fight the Corrupted!";
        }
        else if(Client.ClientManager.client.userData.resources.xpStatus.currentLevel.id >= 2 && equippedWeapon.id == 400) {
            return "Still wielding that humble dagger? Remember you can craft bigger and better weapons at your Armory!";
        }
        else if(Client.ClientManager.client.userData.profile.hero.HasEmptySlot()) {
            return "You\'re looking a little unprotected still, remember to equip any armor you have or get your blacksmith to craft you some at your Armory!";
        }
        else if(Client.ClientManager.client.userData.resources.xpStatus.currentLevel.id >= Client.Data.Codex.CodexGeneral.instance.minGuildLevel && !Client.ClientManager.client.userData.IsInAlliance()) {
            this.isHintGuilds = true;
            return "It looks like you\'re now experienced enough for guilds. Create a guild and join forces with your friends!";
        }
        else {
            return "Help us fight for these lands! Keep battling and we can defeat this Corrupted scourge!";
        }
    }
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        // OnOpenComplete is called before the tracking calls and the hint refresh.
        base.OnOpenComplete();
        TrackingManager.Track("VelriraWindow");
        TrackingManager.TrackGAEvent("UI","View Velrira");
        GlobalAssetManager.GetInstance().HideHintArrow();
        this.RefreshHints();
        yield break;
    }
}
