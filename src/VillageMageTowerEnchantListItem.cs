/*
 * One row in the enchanting list, showing an item's name, its icon and one enchantment icon per
 * slot. Refresh sets up an icon for each of the item's slots, passing the slot's current
 * enchantment or null for an empty slot. Icons past the slot count are hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Client.Data;
using Client.Data.Codex;
using Client;

public class VillageMageTowerEnchantListItem : MonoBehaviour {

    public GeekSprite bgLeft;
    public GeekSprite bgMid;
    public GeekSprite bgRight;
    public InventoryItemIcon itemIcon;
    public ItemDef itemDef;
    public tk2dTextMesh titleLabel;
    public List<EnchantmentIcon> enchantmentIcons = new List<EnchantmentIcon>();

    private void OnEnable() {
        
    }

    private void OnDisable() {
        
    }

    public void Init(ItemDef itemDef) {
        this.itemDef = itemDef;
        Refresh();
    }

    public void Refresh() {
        titleLabel.text = itemDef.GetInfo().name.ToUpper();
        titleLabel.Commit();
        MageTowerDef mageTower = ClientManager.client.userData.village.GetMageTower();

        int count = 0;
        enchantmentIcons.ForEach(obj => {
            if (count < itemDef.GetInfo().slots) {
                bool isLocked = false;
                // A slot is locked while the mage tower's first queued entry, of type
                // EnchantSystem, targets this inventory item at this slot index.
                if (mageTower.queue.Count > 0 && mageTower.queue[0].type == MageTowerQueueItemDef.Type.EnchantSystem && (mageTower.queue[0] as MageTowerQueueItemEnchantItemDef).inventoryId == itemDef.inventoryId && (mageTower.queue[0] as MageTowerQueueItemEnchantItemDef).slotId == count) {
                    isLocked = true;
                }
                // Only unlocked slots get their collider resized to 25 by 25.
                if (isLocked == false) {
                    (obj.collider as BoxCollider).size = new Vector3(25, 25, 0);
                }
                if (count < itemDef.enchantments.Count) {
                    obj.Init(itemDef.enchantments[count], EnchantmentIcon.Mode.EDIT, itemDef, 1.0f, count, isLocked);
                } else {
                    obj.Init(null, EnchantmentIcon.Mode.EDIT, itemDef, 1.0f, count, isLocked);
                }
                // With a single slot, the first icon is moved to where the second icon sits.
                if (itemDef.GetInfo().slots == 1) {
                    obj.transform.localPosition = enchantmentIcons[1].transform.localPosition;
                }
            } else {
                // Icons past the slot count are hidden, and nothing in Refresh shows them again.
                obj.gameObject.SetActive(false);
            }
            count++;
        });
            

        itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, itemDef, ItemDefMenu.Mode.DEFAULT);
    }
}
