/*
 * Lets the user pick a hero level preset, a sword, a helmet and four optional armour pieces, then
 * stores the assembled HeroInstanceDef in GameSceneSettings.heroInstance. ProcessOpen fills the
 * item lists from CodexItems and sends a GetMaxHeroesRequest behind a Loading overlay. The
 * request's callback loads the level presets and calls ScrollHeroLevels, which copies the gear of
 * a preset, or of the player's own hero, into the selection indices through the Scroll methods.
 * Each Scroll method moves one index with wraparound and rewrites its label. ProcessAndClose reads
 * the indices and lists as they stand.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class CheatLoadoutMenu : Window2
{
    //widgets
    public InputElement closeButton;
    
    public InputElement levelLeftButton;
    public InputElement levelRightButton;
    public tk2dTextMesh levelInfoLabel;
    
    public InputElement weaponLeftButton;
    public InputElement weaponRightButton;
    public tk2dTextMesh weaponInfoLabel;
    
    public InputElement helmetLeftButton;
    public InputElement helmetRightButton;
    public tk2dTextMesh helmetInfoLabel;
    
    public InputElement torsoLeftButton;
    public InputElement torsoRightButton;
    public tk2dTextMesh torsoInfoLabel;
    
    public InputElement armsLeftButton;
    public InputElement armsRightButton;
    public tk2dTextMesh armsInfoLabel;
    
    
    public InputElement handsLeftButton;
    public InputElement handsRightButton;
    public tk2dTextMesh handsInfoLabel;
    
    public InputElement legsLeftButton;
    public InputElement legsRightButton;
    public tk2dTextMesh legsInfoLabel;
    
    public InputElement okButton;
    
    //variables
    private int levelIndex = 0;
    /// <summary>
    /// Indices into the matching lists below; each Scroll method keeps its index in range by
    /// wrapping past either end.
    /// </summary>
    private int weaponIndex = 0;
    private int helmetIndex = 0;
    private int torsoIndex = 0;
    private int armsIndex = 0;
    private int handsIndex = 0;
    private int legsIndex = 0;
    
    /// <summary>
    /// Level presets from the server response. levelIndex runs from 0 to heroLevelDefs.Count
    /// inclusive: indices below Count pick a preset, and Count itself stands for the player's own
    /// hero ("Me"). With 3 presets, indices 0-2 show Level 1-3 and index 3 shows Me.
    /// </summary>
    private List<HeroInstanceDef> heroLevelDefs = new List<HeroInstanceDef>();
    
    /// <summary>
    /// Weapons and helmets hold only real items, so a weapon and a helmet are always selected.
    /// </summary>
    private List<ItemInfo> weapons = new List<ItemInfo>();
    private List<ItemInfo> helmets = new List<ItemInfo>();
    /// <summary>
    /// Torsos, arms, hands and legs get a null at index 0 in ProcessOpen, which stands for no item;
    /// it shows as (None) and is saved as itemId -1.
    /// </summary>
    private List<ItemInfo> torsos = new List<ItemInfo>();
    private List<ItemInfo> arms = new List<ItemInfo>();
    private List<ItemInfo> hands = new List<ItemInfo>();
    private List<ItemInfo> legs = new List<ItemInfo>();
    
    /// <summary>
    /// Subscribes one shared handler to every button and to the window background. Disable removes
    /// the same set, so repeated enable cycles do not stack duplicate delegates.
    /// </summary>
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        okButton.inputAction += HandleinputAction;
        levelLeftButton.inputAction += HandleinputAction;
        levelRightButton.inputAction += HandleinputAction;
        weaponLeftButton.inputAction += HandleinputAction;
        weaponRightButton.inputAction += HandleinputAction;
        helmetLeftButton.inputAction += HandleinputAction;
        helmetRightButton.inputAction += HandleinputAction;
        torsoLeftButton.inputAction += HandleinputAction;
        torsoRightButton.inputAction += HandleinputAction;
        armsLeftButton.inputAction += HandleinputAction;
        armsRightButton.inputAction += HandleinputAction;
        handsLeftButton.inputAction += HandleinputAction;
        handsRightButton.inputAction += HandleinputAction;
        legsLeftButton.inputAction += HandleinputAction;
        legsRightButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }
    
    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        okButton.inputAction -= HandleinputAction;
        levelLeftButton.inputAction -= HandleinputAction;
        levelRightButton.inputAction -= HandleinputAction;
        weaponLeftButton.inputAction -= HandleinputAction;
        weaponRightButton.inputAction -= HandleinputAction;
        helmetLeftButton.inputAction -= HandleinputAction;
        helmetRightButton.inputAction -= HandleinputAction;
        torsoLeftButton.inputAction -= HandleinputAction;
        torsoRightButton.inputAction -= HandleinputAction;
        armsLeftButton.inputAction -= HandleinputAction;
        armsRightButton.inputAction -= HandleinputAction;
        handsLeftButton.inputAction -= HandleinputAction;
        handsRightButton.inputAction -= HandleinputAction;
        legsLeftButton.inputAction -= HandleinputAction;
        legsRightButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }
    
    /// <summary>
    /// Acts only on DOWN and dispatches by comparing the sender to each field; left buttons pass -1
    /// and right buttons pass +1 to the matching Scroll method. The background is subscribed but
    /// matches no branch, so a press on it does nothing here.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
				CloseSelf();
            }
            else if (element == levelLeftButton)
            {
                ScrollHeroLevels(-1);
            }
            else if (element == levelRightButton)
            {
                ScrollHeroLevels(1);
            }
            else if (element == weaponLeftButton)
            {
                ScrollWeapons(-1);
            }
            else if (element == weaponRightButton)
            {
                ScrollWeapons(1);
            }
            else if (element == helmetLeftButton)
            {
                ScrollHelmets(-1);
            }
            else if (element == helmetRightButton)
            {
                ScrollHelmets(1);
            }
            else if (element == torsoLeftButton)
            {
                ScrollTorsos(-1);
            }
            else if (element == torsoRightButton)
            {
                ScrollTorsos(1);
            }
            else if (element == armsLeftButton)
            {
                ScrollArms(-1);
            }
            else if (element == armsRightButton)
            {
                ScrollArms(1);
            }
            else if (element == handsLeftButton)
            {
                ScrollHands(-1);
            }
            else if (element == handsRightButton)
            {
                ScrollHands(1);
            }
            else if (element == legsLeftButton)
            {
                ScrollLegs(-1);
            }
            else if (element == legsRightButton)
            {
                ScrollLegs(1);
            }
            else if (element == okButton)
            {
				ProcessAndClose();
            }
        }
    }
    
    /// <summary>
    /// Builds the chosen loadout from the current indices and hands it to
    /// GameSceneSettings.heroInstance before closing.
    /// </summary>
    private void ProcessAndClose()
    {
        HeroInstanceDef heroInstanceDef = new HeroInstanceDef();
        // For a preset, the 1-based level (levelIndex + 1) is turned into the XP needed to reach
        // it and then back into a level through the XP table; the Me slot takes the player's
        // current level instead.
        if(levelIndex < heroLevelDefs.Count)
        {
            heroInstanceDef.level = CodexGeneral.instance.GetXPStatus(
                CodexGeneral.instance.GetXPToReachLevel(levelIndex + 1)).currentLevel;
        }
        else
        {
            heroInstanceDef.level = ClientManager.client.userData.resources.xpStatus.currentLevel;
        }
        // Weapon and helmet lists have no null slot, so their ids are read directly.
        heroInstanceDef.weapon = new ItemDef(){itemId = weapons[weaponIndex].id};
        heroInstanceDef.helmet = new ItemDef(){itemId = helmets[helmetIndex].id};
        // A null entry (the index 0 slot) becomes itemId -1.
        heroInstanceDef.torso = new ItemDef(){itemId = torsos[torsoIndex] == null ? -1 : torsos[torsoIndex].id};
        heroInstanceDef.arms = new ItemDef(){itemId = arms[armsIndex] == null ? -1 : arms[armsIndex].id};
        heroInstanceDef.hands = new ItemDef(){itemId = hands[handsIndex] == null ? -1 : hands[handsIndex].id};
        heroInstanceDef.legs = new ItemDef(){itemId = legs[legsIndex] == null ? -1 : legs[legsIndex].id};

        GameSceneSettings.heroInstance = heroInstanceDef;
        CloseSelf();
    }
    
    /// <summary>
    /// Moves the level selection, then makes the gear selectors show that level's items. Example
    /// with 3 presets: from 0, a change of -1 gives -1, which wraps to 3 (Me); from 3, +1 gives 4,
    /// which wraps to 0. Only one wrap step is applied, so any change that overshoots below 0 lands
    /// on Count, and any change that overshoots above Count lands on 0.
    /// </summary>
    private void ScrollHeroLevels(int change)
    {
        levelIndex += change;
        if (levelIndex < 0)
        {
            levelIndex = heroLevelDefs.Count;
        }
        else if (levelIndex > heroLevelDefs.Count)
        {
            levelIndex = 0;
        }
        
        // The fresh def is used only for Me; for a preset it is replaced by the stored preset
        // object.
        HeroInstanceDef heroInstanceDef = new HeroInstanceDef();
        if(levelIndex < heroLevelDefs.Count)
        {
            levelInfoLabel.text = "Level " + (levelIndex + 1);
            levelInfoLabel.Commit();
            heroInstanceDef = heroLevelDefs[levelIndex];
        }
        else
        {
            levelInfoLabel.text = "Me";
            levelInfoLabel.Commit();
            // The Me slot reads each piece of gear from the player's current hero.
            heroInstanceDef.weapon = ClientManager.client.userData.profile.hero.GetWeapon();
            heroInstanceDef.helmet = ClientManager.client.userData.profile.hero.GetHelmet();
            heroInstanceDef.torso = ClientManager.client.userData.profile.hero.GetTorso();
            heroInstanceDef.arms = ClientManager.client.userData.profile.hero.GetArms();
            heroInstanceDef.hands = ClientManager.client.userData.profile.hero.GetHands();
            heroInstanceDef.legs = ClientManager.client.userData.profile.hero.GetLegs();
        }
        
        //select weapon
        for(int i = 0; i < weapons.Count; i++)
        {
            // Finds the list position whose id matches and calls ScrollWeapons(0), which refreshes
            // the label without moving. If no id matches, weaponIndex keeps its previous value;
            // helmets work the same way.
            if(weapons[i].id == heroInstanceDef.weapon.itemId)
            {
                weaponIndex = i;
                ScrollWeapons(0);
                break;
            }
        }
        
        //select helm
        for(int i = 0; i < helmets.Count; i++)
        {
            if(helmets[i].id == heroInstanceDef.helmet.itemId)
            {
                helmetIndex = i;
                ScrollHelmets(0);
                break;
            }
        }
        
        //select torso
        if(heroInstanceDef.torso != null)
        {
            // Armour searches start at 1 to skip the null (None) slot. A null piece in the def
            // leaves the current armour index as it was instead of selecting (None).
            for (int i = 1; i < torsos.Count; i++)
            {
                if (torsos[i].id == heroInstanceDef.torso.itemId)
                {
                    torsoIndex = i;
                    ScrollTorsos(0);
                    break;
                }
            }
        }
        
        //select arms
        if(heroInstanceDef.arms != null)
        {
            for (int i = 1; i < arms.Count; i++)
            {
                if (arms[i].id == heroInstanceDef.arms.itemId)
                {
                    armsIndex = i;
                    ScrollArms(0);
                    break;
                }
            }
        }
        
        //selet hands
        if(heroInstanceDef.hands != null)
        {
            for (int i = 1; i < hands.Count; i++)
            {
                if (hands[i].id == heroInstanceDef.hands.itemId)
                {
                    handsIndex = i;
                    ScrollHands(0);
                    break;
                }
            }
        }
        
        //select legs
        if(heroInstanceDef.legs != null)
        {
            for (int i = 1; i < legs.Count; i++)
            {
                if (legs[i].id == heroInstanceDef.legs.itemId)
                {
                    legsIndex = i;
                    ScrollLegs(0);
                    break;
                }
            }
        }
        
        // Saves the level index under chLoId so that OnGetMaxHeroesComplete can restore it the
        // next time presets load.
        PlayerPrefs.SetInt("chLoId", levelIndex);
    }
    
    /// <summary>
    /// Adds change, wraps once to the other end, and relabels; a change of 0 only refreshes the
    /// label. With 4 weapons, index 3 + 1 wraps to 0 and index 0 - 1 wraps to 3.
    /// </summary>
    private void ScrollWeapons(int change)
    {
        weaponIndex += change;
        if(weaponIndex < 0)
        {
            weaponIndex = weapons.Count - 1;
        }
        else if(weaponIndex >= weapons.Count)
        {
            weaponIndex = 0;
        }
        
        weaponInfoLabel.text = weapons[weaponIndex].name.ToUpper();
        weaponInfoLabel.Commit();
    }
    
    private void ScrollHelmets(int change)
    {
        helmetIndex += change;
        if(helmetIndex < 0)
        {
            helmetIndex = helmets.Count - 1;
        }
        else if(helmetIndex >= helmets.Count)
        {
            helmetIndex = 0;
        }

        helmetInfoLabel.text = helmets[helmetIndex].name.ToUpper();
        helmetInfoLabel.Commit();
    }
    
    /// <summary>
    /// Uses the same wrap as ScrollWeapons, but this list includes the null slot, so index 0 shows
    /// (None).
    /// </summary>
    private void ScrollTorsos(int change)
    {
        torsoIndex += change;
        if(torsoIndex < 0)
        {
            torsoIndex = torsos.Count - 1;
        }
        else if(torsoIndex >= torsos.Count)
        {
            torsoIndex = 0;
        }
        
        if(torsos[torsoIndex] != null)
        {
            torsoInfoLabel.text = torsos[torsoIndex].name.ToUpper();
        }
        else
        {
            torsoInfoLabel.text = "(None)";
        }
        torsoInfoLabel.Commit();
    }
    
    /// <summary>
    /// Uses the same pattern as ScrollTorsos, applied to the arms list.
    /// </summary>
    private void ScrollArms(int change)
    {
        armsIndex += change;
        if(armsIndex < 0)
        {
            armsIndex = arms.Count - 1;
        }
        else if(armsIndex >= arms.Count)
        {
            armsIndex = 0;
        }
        
        if(arms[armsIndex] != null)
        {
            armsInfoLabel.text = arms[armsIndex].name.ToUpper();
        }
        else
        {
            armsInfoLabel.text = "(None)";
        }
        armsInfoLabel.Commit();
    }
    
    /// <summary>
    /// Uses the same pattern as ScrollTorsos, applied to the hands list.
    /// </summary>
    private void ScrollHands(int change)
    {
        handsIndex += change;
        if(handsIndex < 0)
        {
            handsIndex = hands.Count - 1;
        }
        else if(handsIndex >= hands.Count)
        {
            handsIndex = 0;
        }
        
        if(hands[handsIndex] != null)
        {
            handsInfoLabel.text = hands[handsIndex].name.ToUpper();
        }
        else
        {
            handsInfoLabel.text = "(None)";
        }
        handsInfoLabel.Commit();
    }
    
    /// <summary>
    /// Uses the same pattern as ScrollTorsos, applied to the legs list.
    /// </summary>
    private void ScrollLegs(int change)
    {
        legsIndex += change;
        if(legsIndex < 0)
        {
            legsIndex = legs.Count - 1;
        }
        else if(legsIndex >= legs.Count)
        {
            legsIndex = 0;
        }
        
        if(legs[legsIndex] != null)
        {
            legsInfoLabel.text = legs[legsIndex].name.ToUpper();
        }
        else
        {
            legsInfoLabel.text = "(None)";
        }
        legsInfoLabel.Commit();
    }
    
    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {        
        List<ItemInfo> allItems = CodexItems.instance.GetAllItems();

        // Only weapons whose weaponType is Sword are offered. Because && short-circuits, each
        // as-cast in these filters runs only after the item type check passes.
        weapons = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Weapon && (obj as WeaponInfo).weaponType == WeaponInfo.Type.Sword;
        });
        helmets = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Armour && (obj as ArmourItemInfo).armourType == ArmourItemInfo.Type.Helmet;
        });
        torsos = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Armour && (obj as ArmourItemInfo).armourType == ArmourItemInfo.Type.Torso;
        });
        // This null at index 0 is the (None) choice that the armour Scroll methods and
        // ProcessAndClose rely on.
        torsos.Insert(0, null);
        arms = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Armour && (obj as ArmourItemInfo).armourType == ArmourItemInfo.Type.Arms;
        });
        arms.Insert(0, null);
        hands = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Armour && (obj as ArmourItemInfo).armourType == ArmourItemInfo.Type.Hands;
        });
        hands.Insert(0, null);
        legs = allItems.FindAll((obj) => 
        {
            return obj.type == ItemInfo.Type.Armour && (obj as ArmourItemInfo).armourType == ArmourItemInfo.Type.Legs;
        });
        legs.Insert(0, null);
        
        List<FreezerRequest> reqs = new List<FreezerRequest>();
        reqs.Add(new GetMaxHeroesRequest());
        // The Loading overlay runs the request and passes its result to OnGetMaxHeroesComplete.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
                                                                            {message = "Loading", 
                                                                             requests = reqs, 
                                                                             resolveFunc = OnGetMaxHeroesComplete});
        // OnOpenComplete does not wait for the request; the labels are filled only when the
        // callback runs ScrollHeroLevels.
        OnOpenComplete();
        yield break;
    }
    
    /// <summary>
    /// On success, replaces the preset list with the heroes array from the response and restores
    /// the saved level. On failure, the list and labels are left unchanged.
    /// </summary>
    private void OnGetMaxHeroesComplete(JSONWrapper json, bool success, string message)
    {
        if(success)
        {
            heroLevelDefs.Clear();
            json.Get<HeroInstanceDef>("heroes", ref heroLevelDefs);
            // The saved index is passed as a change, so it lands on that index only while
            // levelIndex is still 0. A saved value above the new preset count wraps to 0.
            ScrollHeroLevels(PlayerPrefs.GetInt("chLoId", 0));
        }
    }
}
