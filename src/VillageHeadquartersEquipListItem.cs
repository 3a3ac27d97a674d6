/*
 * Draws one row of the headquarters equip list for a single item: its name, icon, enchantment
 * slots and a damage or bonus summary. The background colour shows whether the hero has the item
 * equipped, can use it, or is locked out. Releasing the equip button hands the item to
 * MyProfileEquipListItem.EquipItem. Init stores the item and draws the row, and Refresh can be
 * called again later to redraw it in place.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageHeadquartersEquipListItem : MonoBehaviour {

	public GeekSprite 				bgLeft;
	public GeekSprite 				bgMid;
	public GeekSprite 				bgRight;
	public EquipButton				equipButton;
	public tk2dTextMesh				equipButtonLabel;
	public tk2dTextMesh				reqLabel;
	public ItemDef					itemDef;
	public tk2dTextMesh				titleLabel;
	public tk2dTextMesh				infoLabel;
	public InventoryItemIcon		itemIcon;
	public EnchantmentSlotsHorizontal enchantmentSlots;


	void OnEnable () {
		equipButton.inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable () {
		equipButton.inputElement.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
        // The release must also count as a click for the input, and must land on the equip button,
        // before anything is equipped.
        if (action == InputElement.InputAction.RELEASE && input.IsConsideredClick()) {
			if (element == equipButton.inputElement) {
				EquipItem();
			}
		}
	}

	void EquipItem () {
		// The current window must be a VillageHeadquartersMenu when this runs, because its close
		// button is read through the as-cast.
		MyProfileEquipListItem.EquipItem(itemDef, (WindowManager2.GetInstance().currentWindow as VillageHeadquartersMenu).closeButton);
	}

    public void Init (ItemDef itemDef) {
		this.itemDef = itemDef;
		Refresh();
	}
	
    public void Refresh() {
        ItemInfo itemInfo = this.itemDef.GetInfo();

        titleLabel.text = itemInfo.name.ToUpper();
        titleLabel.Commit();	// Force generate mesh
        
        // After the first commit, the right edge of the mesh is measured. If it passes 50 units,
        // the spacing is tightened by overflow divided by 350; for example, an edge at 85 gives a
        // spacing of -0.1.
        Vector3 max = titleLabel.GetComponent<MeshFilter>().sharedMesh.bounds.max;
        if (max.x > 50f) {
            titleLabel.Spacing = -(max.x - 50f) / 350f;
            titleLabel.Commit();    // Force regenerate mesh
        }
        
        // There are three states: equipped, which hides the button; usable, which shows the button
        // with default colours; and locked, which shows the first use requirement and the locked
        // colour.
        if (ClientManager.client.userData.profile.hero.HasEquipped(this.itemDef)) {
            bgLeft.config.color = GameColours.UI_EQUIP_EQUIPPED;
            bgMid.config.color = GameColours.UI_EQUIP_EQUIPPED;
            bgRight.config.color = GameColours.UI_EQUIP_EQUIPPED;
            equipButton.gameObject.SetActive(false);
        } else {
            bool hasRequirements = Requirement.HasRequirements(ClientManager.client.userData, itemInfo.useRequirements);
            equipButton.gameObject.SetActive(true);
            equipButton.Refresh(hasRequirements);
            
            if (hasRequirements) {
                reqLabel.gameObject.SetActive(false);
                bgLeft.config.color = GameColours.UI_EQUIP_DEFAULT;
                bgMid.config.color = GameColours.UI_EQUIP_DEFAULT;
                bgRight.config.color = GameColours.UI_EQUIP_DEFAULT;
            } else {
                reqLabel.gameObject.SetActive(true);
                equipButtonLabel.gameObject.SetActive(false);
                reqLabel.text = itemInfo.useRequirements[0].GetText();
                reqLabel.Commit();
                bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
                bgMid.config.color = GameColours.UI_ITEM_LOCKED;
                bgRight.config.color = GameColours.UI_ITEM_LOCKED;
            }
        }

        // The meshes are rebuilt here so the colour changes made above actually appear.
        bgLeft.RegenerateMesh();
        bgMid.RegenerateMesh();
        bgRight.RegenerateMesh();

		itemIcon.Init( InventoryItemIcon.Mode.DEFAULT,itemDef,ItemDefMenu.Mode.DEFAULT);

        int slotIndex = 0;
        float startEnchantmentX = 11.8f;
        float gapEnchantmentX=8f;

        enchantmentSlots.Init( itemDef,itemDef.enchantments,itemInfo.slots,EnchantmentIcon.Mode.INSTANCE,.5f);
        // The info label starts after the enchantment slots, at 11.8 plus 8 per slot. For example,
        // 3 slots place it at x 35.8.
        startEnchantmentX+= gapEnchantmentX * itemInfo.slots;
        
        Vector3 infoLabelLocalPosition =infoLabel.transform.localPosition;
        infoLabelLocalPosition.x=startEnchantmentX;
        infoLabel.transform.localPosition=infoLabelLocalPosition;

        if (itemInfo.type == ItemInfo.Type.Weapon) {
            SwordInfo swordInfo = itemInfo as SwordInfo;
            infoLabel.text = swordInfo.damage + " Damage";
        } else if (itemInfo.type == ItemInfo.Type.Armour) {
            ArmourItemInfo armourItemInfo = itemInfo as ArmourItemInfo;
            // For armour, the text is cleared and then gets one "+amount name" line per bonus,
            // separated by newlines, with names looked up in the lexicon.
            infoLabel.text = "";
            armourItemInfo.bonuses.ForEach(obj => {
                if (infoLabel.text.Length>0){
                    infoLabel.text+="\n";
                }
                LexiconBonus lexiconBonus = CodexLexicon.instance.GetBonus(obj.type);
                infoLabel.text += "+" + obj.amount + " " + lexiconBonus.name;
            });
        }

        infoLabel.Commit();
    }
}
