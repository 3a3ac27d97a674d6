/*
 * Shows one item row in the player's profile equipment list: its name, whether it is equipped, its
 * usage requirement, its enchantment slots and a stat summary. Init stores the item and calls
 * Refresh, which rebuilds every visual from the item's info and the hero's current gear. A tap on
 * the equip button reaches the public static EquipItem, which checks requirements before it equips
 * the item or explains why it cannot.
 */
using UnityEngine;
using Client;
using Client.Data;
using System.Collections.Generic;
using Client.Data.Codex;
public class MyProfileEquipListItem : MonoBehaviour {
  [SerializeField]
  public GeekSprite bgLeft;
  [SerializeField]
  public GeekSprite bgMid;
  [SerializeField]
  public GeekSprite bgRight;
  [SerializeField]
  public EquipButton equipButton;
  [SerializeField]
  public tk2dTextMesh equipButtonLabel;
  [SerializeField]
  public tk2dTextMesh reqLabel;
  public ItemDef itemDef;
  public tk2dTextMesh titleLabel;
  public tk2dTextMesh infoLabel;
  public MeshRenderer infoIcon;
  public InventoryItemIcon itemIcon;
  public EnchantmentSlotsHorizontal enchantmentSlots;

  void OnEnable() {
    equipButton.inputElement.inputAction+=HandleinputAction;
  }
  void OnDisable() {
    equipButton.inputElement.inputAction-=HandleinputAction;
  }
  private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
    // handle hint arrow
    if(GlobalAssetManager.GetInstance().hintArrow.targetInput!=null && GlobalAssetManager.GetInstance().hintArrow.targetInput!=element) {
      return; // hint pref on another element
    }
    if(GlobalAssetManager.GetInstance().hintArrow.IsActive(element)) {
      return;        
    }
    // handle touch input
    if(action==InputElement.InputAction.RELEASE && input.IsConsideredClick()) {
      if(element==equipButton.inputElement) {
        EquipItem();
      }

    }
  }
  private void EquipItem() {
    // The current window must be a MyProfileMenu; its close button is passed on as the target for
    // the tutorial hint.
    EquipItem(itemDef, (WindowManager2.GetInstance().currentWindow as MyProfileMenu).closeButton);
  }
  public static void EquipItem(ItemDef itemDef, InputElement closeButton) {
    ItemInfo info=itemDef.GetInfo();
    var meetsReq=Requirement.HasRequirements(ClientManager.client.userData, info.useRequirements);
    if(meetsReq) {
      TrackingManager.Track("EquipItem", itemDef.itemId);
      TrackingManager.TrackGAEvent("Player", "Equip Item", itemDef.itemId.ToString());
      TrackingManager.TrackUnity("EquipItem", new Dictionary<string, object> {
        {"itemId", itemDef.itemId.ToString()}
      });
      // Weapons go through EquipWeapon and the hero's reaction; every other type is equipped as
      // armour.
      switch(itemDef.GetInfo().type) {
        case ItemInfo.Type.Weapon:
          // Item 400 marks the one-time tutorial flag when it is still 0, saves the profile and
          // points the player at the close button.
          if(itemDef.itemId==400 && ClientManager.client.userData.profile.tutorialESDone==0) {
            ClientManager.client.userData.profile.tutorialESDone=1;
            ClientManager.client.userData.profile.OnChanged();
            GlobalAssetManager.GetInstance().ShowHintArrow(closeButton, closeButton.transform, HintArrow.Rotation.RIGHT);  
          }
          ClientManager.client.userData.profile.hero.EquipWeapon(itemDef);
          GlobalAssetManager.GetInstance().hero.ReactToEquipWeapon();
          break;
        default:
          ClientManager.client.userData.profile.hero.EquipArmour(itemDef);
          break;
      }
    }
    else {
      // Reads only the first use requirement's text for the alert.
      WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
        title="NOT YET!",
        message="You need to be "+info.useRequirements[0].GetText()+" to equip your "+info.name,
        but1Text="OK",
        but1Colour=Color.white
      });
    }
  }

  public void Init(ItemDef itemDef) {
    this.itemDef=itemDef;
    Refresh();
  }

  public void Refresh() {
    
    ItemInfo info=itemDef.GetInfo();
    titleLabel.text=info.name.ToUpper();
    titleLabel.Commit();
    // When the committed title mesh reaches past x=50, letter spacing is made negative in
    // proportion. For example, max.x of 85 gives -(85-50)/350 = -0.1.
    var bounds=titleLabel.GetComponent<MeshFilter>().sharedMesh.bounds;
    var max=bounds.max;
    if(max.x>50) {
      titleLabel.Spacing=-(max.x-50)/350f;
      titleLabel.Commit();
    }
    if(ClientManager.client.userData.profile.hero.HasEquipped(itemDef)) {
      bgLeft.config.color=GameColours.UI_EQUIP_EQUIPPED;
      bgMid.config.color=GameColours.UI_EQUIP_EQUIPPED;
      bgRight.config.color=GameColours.UI_EQUIP_EQUIPPED;
      equipButton.gameObject.SetActive(false);
    }
    else {
      // An unequipped row shows the equip button. When the requirements are not met, the row is
      // tinted locked, the button label is hidden and the first requirement's text is shown.
      var meetsReq=Requirement.HasRequirements(ClientManager.client.userData, info.useRequirements);
      equipButton.gameObject.SetActive(true);
      equipButton.Refresh(meetsReq);
      if(meetsReq) {
        reqLabel.gameObject.SetActive(false);
        bgLeft.config.color=GameColours.UI_EQUIP_DEFAULT;
        bgMid.config.color=GameColours.UI_EQUIP_DEFAULT;
        bgRight.config.color=GameColours.UI_EQUIP_DEFAULT;
      }
      else {
        reqLabel.gameObject.SetActive(true);
        equipButtonLabel.gameObject.SetActive(false);
        reqLabel.text=info.useRequirements[0].GetText();
        reqLabel.Commit();
        bgLeft.config.color=GameColours.UI_ITEM_LOCKED;
        bgMid.config.color=GameColours.UI_ITEM_LOCKED;
        bgRight.config.color=GameColours.UI_ITEM_LOCKED;
      }
    }
    // Colour changes to the config take effect only after the meshes are regenerated.
    bgLeft.RegenerateMesh();
    bgMid.RegenerateMesh();
    bgRight.RegenerateMesh();

    itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, itemDef, ItemDefMenu.Mode.DEFAULT);

    var enchantmentIndex=0;
    var baseX=11.8f;
    var enchantmentSpace=7f;
    
    enchantmentSlots.Init(itemDef, itemDef.enchantments, info.slots, EnchantmentIcon.Mode.INSTANCE, 0.5f);
    // The true flag includes inactive children, so every spawned slot object gets this row's
    // layer.
    foreach(var trans in enchantmentSlots.GetComponentsInChildren<Transform>(true)) {
      trans.gameObject.layer=this.gameObject.layer;
    }
    // The stat block starts after the slots. For example, 2 slots give 11.8 + 7*2 = 25.8 as the x
    // of the info label's parent.
    baseX+=enchantmentSpace*info.slots;

    var p=infoLabel.transform.parent.localPosition;
    p.x=baseX;
    infoLabel.transform.parent.localPosition=p;

    if(info.type==ItemInfo.Type.Weapon) {
      float xtraDmg=itemDef.GetExtraDamage();
      // Base damage appears only for SwordInfo, and extra damage only when it is above 0.1. For
      // example, damage 12 with 3 extra reads "12(+3) Dmg".
      infoLabel.text=(info is SwordInfo ? (info as SwordInfo).damage.ToString() : string.Empty)+(xtraDmg>0.1f ? "(+"+xtraDmg+")" : string.Empty)+" Dmg";
      infoIcon.material.mainTexture=Resources.Load("stats/icon_attackdamage") as Texture2D;
    }
    else if(info.type==ItemInfo.Type.Armour) {
      infoLabel.text=string.Empty;
      float xtraArmour=itemDef.GetExtraArmour();
      (info as ArmourItemInfo).bonuses.ForEach(obj=>{
        if(infoLabel.text.Length>0) {
          infoLabel.text+="\n";
        }
        var bonus=CodexLexicon.instance.GetBonus(obj.type);
        infoLabel.text+=obj.amount+(xtraArmour>0.1f ? "(+"+xtraArmour+")" : string.Empty)+" "+bonus.name;
      });
      infoIcon.material.mainTexture=Resources.Load("stats/icon_armour") as Texture2D;
    }
    infoLabel.Commit();
  }

}
