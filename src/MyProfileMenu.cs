/*
 * Shows the player's profile window. On open it borrows the shared hero model, re-parents it under
 * this window's holder, sets up the info, equip and inventory panels, picks a starting tab, then
 * refreshes the open panel once a second. On close it puts the hero's transforms back and moves
 * the hero onto the "Hidden" layer. ProcessOpen must store the parameters before LoadHero and
 * InitPanels run, because tab selection reads the hint type from them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;

/// <summary>
/// hintType is passed to the equip panel when its tab opens, and decides whether InitPanels points
/// an arrow at the second tab.
/// </summary>
public class MyProfileMenuParams : Window2Params {
    public HintArrow.Type hintType;
}

public class MyProfileMenu : Window2 {
    public MyProfileTabManager tabManager;
    public MyProfileInfoPanel infoPanel;
    public MyProfileEquipPanel equipPanel;
    public MyProfileInventoryPanel inventoryPanel;


    public HeroStatSlotsHorizontal heroSlots;

    public InputElement closeButton;

    public CameraInputHandler scrollCameraInputHandler;

    public GameObject pvpInfo;

    /// <summary>
    /// Transform state of the shared hero saved by LoadHero before re-parenting, so that
    /// ProcessClose can write it back.
    /// </summary>
    private Transform prevHeroHolder;
    private Vector3 prevHeroPos;
    private Vector3 prevHeroHolderPos;
    private Quaternion prevHeroHolderRot;

    public Transform heroHolder;
    public Light heroLight;
    /// <summary>
    /// Stays null when LoadHero returns early; HandleOnHeroUpdated and ProcessClose then leave the
    /// hero alone.
    /// </summary>
    Hero3 hero;

    private MyProfileMenuParams param;

    /// <summary>
    /// Each subscription added here is removed again in Disable.
    /// </summary>
    protected override void Enable() {
        base.Enable();

        ClientManager.client.userData.profile.hero.onHeroEquipmentUpdated += HandleOnHeroUpdated;
        tabManager.onSelectTab += OnSelectTab;

        background.inputAction += HandleinputAction;
        closeButton.inputAction += HandleinputAction;
    }

    protected override void Disable() {
        base.Disable();

        ClientManager.client.userData.profile.hero.onHeroEquipmentUpdated -= HandleOnHeroUpdated;
        tabManager.onSelectTab -= OnSelectTab;

        background.inputAction -= HandleinputAction;
        closeButton.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Background and close button both use this handler, but only a DOWN on the close button acts.
    /// While a hint arrow targets a different element, every press is ignored.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        // if hint is active, prevent clicking anything but the hint
        if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
            return;
        }

        if (action == InputElement.InputAction.DOWN) {
            if (element == closeButton) {
                CloseSelf();
            }
        }
    }

    private void HandleOnHeroUpdated(bool isDoRender) {
        if (hero != null) {
            hero.RefreshAsPlayer(isDoRender);
        }

        // first failed mission, prompt to build armoury
        if (ClientManager.client.userData.missions.missionsCompleted.Count == 1) {
            ItemDef torso = ClientManager.client.userData.inventory.FindItemByInventoryId(ClientManager.client.userData.profile.hero.torsoId);
            if (torso != null && torso.itemId == 1002) {
                ItemDef weapon = ClientManager.client.userData.profile.hero.GetWeapon();
                if (weapon != null && weapon.itemId == 412) {
                    DialogueManager.ShowDialogue("M_EA2", "OK", ScaleAlignment.BOTTOM_CENTER, delegate {
                        Map.instance.PromptBuildArmoury();
                        GlobalAssetManager.GetInstance().ShowHintArrow(closeButton, closeButton.transform, HintArrow.Rotation.RIGHT);
                    });
                }
            }
        }
    }

    /// <summary>
    /// All three panels are closed first, so at most one is open afterwards; a type matching no
    /// case leaves all of them closed.
    /// </summary>
    private void OnSelectTab(MyProfileTabItem.Type type) {
        if (ClientManager.client.isLoggedIn) {
            GlobalAssetManager.GetInstance().HideHintArrow();
        }

        infoPanel.Close();
        equipPanel.Close();
        inventoryPanel.Close();
        switch (type) {
            case MyProfileTabItem.Type.INFO: infoPanel.Open(); break;
            case MyProfileTabItem.Type.EQUIP: {
                    equipPanel.Open();
                    equipPanel.InitHint(param.hintType);
                } break;
            case MyProfileTabItem.Type.ITEMS: inventoryPanel.Open(); break;
        }
    }

    /// <summary>
    /// If the hero has no weapon or no helmet, nothing is borrowed or saved and the hero field
    /// keeps its previous value.
    /// </summary>
    private void LoadHero(HeroInstanceDef heroInstanceDef) {
        if (heroInstanceDef.weapon == null || heroInstanceDef.helmet == null) {
            return;
        }

        hero = GlobalAssetManager.GetInstance().hero;

        // The hero's parent is the node that gets moved, so its local pose and its own parent are
        // recorded along with the hero's offset.
        prevHeroPos = hero.transform.localPosition;
        prevHeroHolderPos = hero.transform.parent.localPosition;
        prevHeroHolder = hero.transform.parent.parent;
        prevHeroHolderRot = hero.transform.parent.localRotation;

        // Inside heroHolder the parent has zero offset, no rotation and unit scale, so the model
        // sits exactly at the holder.
        hero.transform.parent.parent = heroHolder;
        hero.transform.parent.localPosition = Vector3.zero;
        hero.transform.parent.localRotation = Quaternion.identity;
        hero.transform.localPosition = Vector3.zero;
        hero.transform.parent.localScale = Vector3.one;

        hero.InitUserProfile(heroInstanceDef);

        heroSlots.Init(hero, HeroStatIcon.Mode.VIEW);
    }

    /// <summary>
    /// Reverses LoadHero; passing true to GetComponentsInChildren also moves inactive children onto
    /// the hidden layer.
    /// </summary>
    protected override IEnumerator ProcessClose() {
        if (hero != null) {
            hero.transform.parent.parent = prevHeroHolder;
            hero.transform.parent.localScale = Vector3.one;
            hero.transform.localPosition = prevHeroPos;
            hero.transform.parent.localPosition = prevHeroHolderPos;
            hero.transform.parent.localRotation = prevHeroHolderRot;
            int hiddenLayer = LayerMask.NameToLayer("Hidden");
            foreach (Transform t in hero.transform.parent.GetComponentsInChildren<Transform>(true)) {
                t.gameObject.layer = hiddenLayer;
            }
        }

        // StopCoroutine with a string only stops coroutines started by that same name, which
        // matches the StartCoroutine call in ProcessOpen.
        StopCoroutine("CheckUpdates");

        GlobalAssetManager.GetInstance().HideHintArrow();

        return base.ProcessClose();
    }
public override void ShowWindow () {
base.ShowWindow();
// The light only lights objects on this window's layer; on layer 5, for example, the mask is 1 <<
// 5 = 32.
heroLight.cullingMask = 1 << this.gameObject.layer;
}

    protected override IEnumerator ProcessOpen(Window2Params parameters) {


        param = parameters as MyProfileMenuParams;

        LoadHero(ClientManager.client.userData.profile.GetHeroInstance());

        InitPanels();

        StartCoroutine("CheckUpdates");

        return base.ProcessOpen(parameters);
    }

    /// <summary>
    /// OnSelectTab is also called directly after the tab is selected, so the matching panel opens
    /// here; a logged-out player starts on the equip tab.
    /// </summary>
    protected void InitPanels() {
        infoPanel.Init((Window2)this);
        equipPanel.Init(this);
        equipPanel.CustomInit(hero);
        inventoryPanel.Init(this);

        RefreshContent();

        if (!ClientManager.client.isLoggedIn) {
            tabManager.SelectTabByType(MyProfileTabItem.Type.EQUIP);
            OnSelectTab(MyProfileTabItem.Type.EQUIP);
        } else {
            tabManager.SelectTabByType(MyProfileTabItem.Type.INFO);
            OnSelectTab(MyProfileTabItem.Type.INFO);
        }


        // tabs[1] is the tab the arrow points at for both equip hint types.
        if (param.hintType == HintArrow.Type.HERO_EQUIP || param.hintType == HintArrow.Type.HERO_EQUIP_COMMON_CHAINMAIL) {
            GlobalAssetManager.GetInstance().ShowHintArrow(tabManager.tabs[1].inputElement, HintArrow.DELAY, tabManager.tabs[1].transform,
                HintArrow.Rotation.LEFT, new Vector3(30f, 0f, -0.5f), Vector3.zero, Vector3.one);
        }
    }

    /// <summary>
    /// Does nothing once the window is closing. Otherwise it refreshes only the first open panel in
    /// the order info, equip, inventory; the two scrolling panels also hand their scroll collider
    /// to the camera input handler as its mask.
    /// </summary>
    protected void RefreshContent() {
        ClearAnimateOut();
        if (state == WindowState.CLOSING) {
            return;
        }
        
        if (infoPanel.isOpen) {
            infoPanel.RefreshDisplay();
        } else if (equipPanel.isOpen) {
            equipPanel.RefreshDisplay();
            scrollCameraInputHandler.mask = equipPanel.scrollArea.collider;
        } else if (inventoryPanel.isOpen) {
            inventoryPanel.RefreshDisplay();
            scrollCameraInputHandler.mask = inventoryPanel.scrollArea.collider;
        }
    }

    /// <summary>
    /// Runs until ProcessClose stops it, refreshing once at start and then about once a second.
    /// </summary>
    private IEnumerator CheckUpdates() {
        while (true) {
            RefreshContent();
            yield return new WaitForSeconds(1f);
        }
    }



}
