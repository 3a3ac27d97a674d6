/*
 * Stores the hero's equipped gear as inventory ids, with -1 meaning an empty slot, and adds them
 * to the base def's JSON. The getters resolve ids through the client's inventory at call time, and
 * CreateExternalDef copies the resolved items into a HeroInstanceDef, a separate JSON shape with
 * short keys. The equip methods change one id, then call onHeroEquipmentUpdated and OnUpdated.
 * Unequipping a slot refills it with the cheapest item of that kind by sell price, or clears it
 * when the inventory holds none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ClientManager			= Client.ClientManager;
using CodexItems			= Client.Data.Codex.CodexItems;
using ItemDef				= Client.Data.ItemDef;
using ItemInfo				= Client.Data.Codex.ItemInfo;
using XPLevel				= Client.Data.Codex.XPLevel;

using WeaponInfo			= Client.Data.Codex.WeaponInfo;
using ArmourItemInfo		= Client.Data.Codex.ArmourItemInfo;

public class HeroDef : BasicDef
{
	/// <summary>
	/// Each slot holds an inventory id, not a codex item id; -1 marks an empty slot, which the
	/// getters, HasEquipped and HasEmptySlot all rely on.
	/// </summary>
	public int helmetId = -1;
	public int torsoId = -1;
	public int armsId = -1;
	public int handsId = -1;
	public int legsId = -1;
	
	/// <summary>
	/// Private, unlike the armour slots; it changes only through JSON, EquipWeapon, UnequipItem or
	/// GetWeapon's sword fallback.
	/// </summary>
	int weaponId = -1; // Only one non-consumable weapon type available currently
	
	/// <summary>
	/// Receives true when a helmet or torso change should refresh all equipment, and false for the
	/// other armour slots and for weapons.
	/// </summary>
	public Action<bool> onHeroEquipmentUpdated;
	
	public override void PopulateFromJSON(JSONWrapper json)
	{
		// Base fields load first; the slot keys read here must match those CreateJSON writes.
		base.PopulateFromJSON(json);

		json.Get("helmetId", ref helmetId);
		json.Get("torsoId", ref torsoId);
		json.Get("armsId", ref armsId);
		json.Get("handsId", ref handsId);
		json.Get("legsId", ref legsId);
		json.Get("weaponId", ref weaponId);
	}

	protected override void CreateJSON()
	{
		base.CreateJSON();

		// Tags the payload with a fixed type name; PopulateFromJSON never reads it back.
		baseJson.Put("__type", "Freezer\\data\\hero\\HeroDef");
		baseJson.Put("helmetId", helmetId);
		baseJson.Put("torsoId", torsoId);
		baseJson.Put("armsId", armsId);
		baseJson.Put("handsId", handsId);
		baseJson.Put("legsId", legsId);
		baseJson.Put("weaponId", weaponId);
	}
	
	/// <summary>
	/// Empty slots are skipped, so they keep HeroInstanceDef's freshly constructed ItemDef instead
	/// of becoming null.
	/// </summary>
	public HeroInstanceDef CreateExternalDef()
	{
		HeroInstanceDef heroDef = new HeroInstanceDef();
		
		if(weaponId > -1)
			heroDef.weapon = ClientManager.client.userData.inventory.FindItemByInventoryId(weaponId);
		if(helmetId > -1)
			heroDef.helmet = ClientManager.client.userData.inventory.FindItemByInventoryId(helmetId);
		if(torsoId > -1)
			heroDef.torso = ClientManager.client.userData.inventory.FindItemByInventoryId(torsoId);
		if(armsId > -1)
			heroDef.arms = ClientManager.client.userData.inventory.FindItemByInventoryId(armsId);
		if(handsId > -1)
			heroDef.hands = ClientManager.client.userData.inventory.FindItemByInventoryId(handsId);
		if(legsId > -1)
			heroDef.legs = ClientManager.client.userData.inventory.FindItemByInventoryId(legsId);
		
		return heroDef;
	}
	
	public ItemDef GetWeapon()
	{
		// With no weapon set, null comes back without an inventory lookup.
		if(weaponId < 0) return null;
		
		ItemDef weapon = ClientManager.client.userData.inventory.FindItemByInventoryId(weaponId);
		// Ensure any existing weapon is swapped in for others as default - code leftover from changing weapons being possible at one point
		if(weapon.GetInfo().type != Client.Data.Codex.ItemInfo.Type.Weapon || ((Client.Data.Codex.WeaponInfo)weapon.GetInfo()).weaponType != Client.Data.Codex.WeaponInfo.Type.Sword )
		{
			// The sword fallback updates weaponId but fires neither onHeroEquipmentUpdated nor
			// OnUpdated; with no sword, null is returned and weaponId keeps the old id, so the
			// next call searches again.
			weapon = FindSword();
			
			// If we found one, return it!
			if(weapon != null)
				weaponId = weapon.inventoryId;
		}

		return weapon;
	}

	/// <summary>
	/// Returns the lowest-priced sword or null; List.Sort is unstable, so which of several equally
	/// priced swords wins is not fixed.
	/// </summary>
	ItemDef FindSword()
	{
		// Every item in the Weapon category is cast to WeaponInfo, so each must carry weapon info.
		List<ItemDef> weapons = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Weapon)
		.FindAll(delegate(ItemDef obj)
		{
			return ((WeaponInfo)obj.GetInfo()).weaponType == WeaponInfo.Type.Sword;
		});
		
		// If we found some swords
		if(weapons.Count > 0)
		{
			// Sort them by their sell price
			weapons.Sort(delegate(ItemDef a1, ItemDef a2) 
			{
				return a1.GetInfo().sellPrice.CompareTo(a2.GetInfo().sellPrice);
			});
			// Ascending sort puts the cheapest first: prices 30, 10, 20 become 10, 20, 30 and the
			// 10 sword is returned.
			return weapons[0];
		}
		return null;
	}
	
	/// <summary>
	/// The item type is not checked here; GetWeapon later swaps a non-sword back to the cheapest
	/// sword.
	/// </summary>
	public void EquipWeapon(ItemDef itemDef)
	{
		weaponId = itemDef.inventoryId;
		
		if(onHeroEquipmentUpdated != null)
			onHeroEquipmentUpdated( false);
		OnUpdated();
	}
	
	/// <summary>
	/// Each getter looks the id up in the current inventory on every call, so the result follows
	/// inventory changes instead of a cached item.
	/// </summary>
	public ItemDef GetHelmet()
	{
		if(helmetId < 0) return null;
		return ClientManager.client.userData.inventory.FindItemByInventoryId(helmetId);
	}
	
	public ItemDef GetTorso()
	{
		if(torsoId < 0) return null;
		return ClientManager.client.userData.inventory.FindItemByInventoryId(torsoId);
	}
	
	public ItemDef GetArms()
	{
		if(armsId < 0) return null;
		return ClientManager.client.userData.inventory.FindItemByInventoryId(armsId);
	}
	
	public ItemDef GetHands()
	{
		if(handsId < 0) return null;
		return ClientManager.client.userData.inventory.FindItemByInventoryId(handsId);
	}
	
	public ItemDef GetLegs()
	{
		if(legsId < 0) return null;
		return ClientManager.client.userData.inventory.FindItemByInventoryId(legsId);
	}
	
	/// <summary>
	/// The slot is chosen by the codex armour type looked up by item id; a type outside the five
	/// cases changes no slot but still fires both notifications.
	/// </summary>
	public void EquipArmour(ItemDef itemDef)
	{
		ArmourItemInfo armour = CodexItems.instance.GetArmourItem(itemDef.itemId);
		
		// Only helmet and torso report true; arms, hands and legs leave it false.
		bool updateAllEquipment = false; // temp hack for hair restriction
		switch(armour.armourType)
		{
			case ArmourItemInfo.Type.Helmet:
				helmetId = itemDef.inventoryId;
				updateAllEquipment = true;
				break;
			case ArmourItemInfo.Type.Torso:
				torsoId = itemDef.inventoryId;
				updateAllEquipment = true;
				break;
			case ArmourItemInfo.Type.Arms:
				armsId = itemDef.inventoryId;
				break;
			case ArmourItemInfo.Type.Hands:
				handsId = itemDef.inventoryId;
				break;
			case ArmourItemInfo.Type.Legs:
				legsId = itemDef.inventoryId;
				break;
		}
		
		if(onHeroEquipmentUpdated != null)
			onHeroEquipmentUpdated( updateAllEquipment);
		OnUpdated();
	}
	
	/// <summary>
	/// slotId is matched as an inventory id in the order helmet, torso, arms, hands, legs, weapon,
	/// and the first match wins; an id matching no slot does nothing. The refill searches the whole
	/// inventory, so it can pick the very item just unequipped if it is still there.
	/// </summary>
	public void UnequipItem(int slotId)
	{
		// Coded for resetting items after using a gift item in the results window
		
		if(slotId == helmetId)
		{
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour)
			.FindAll(delegate(ItemDef obj)
			{
				return ((ArmourItemInfo)obj.GetInfo()).armourType == ArmourItemInfo.Type.Helmet;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef h1, ItemDef h2) 
				{
					return h1.GetInfo().sellPrice.CompareTo(h2.GetInfo().sellPrice);
				});
			
				// EquipArmour sets the slot and fires both notifications, so this branch needs no
				// calls of its own.
				EquipArmour(defs[0]);
			}
			else
			{
				// In the helmet and torso branches, an empty slot fires OnUpdated before
				// onHeroEquipmentUpdated, the reverse of EquipArmour's order.
				helmetId = -1;
				OnUpdated();
				
				if(onHeroEquipmentUpdated != null)
					onHeroEquipmentUpdated( true);
			}
		}
		else if(slotId == torsoId)
		{
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour)
			.FindAll(delegate(ItemDef obj)
			{
				return ((ArmourItemInfo)obj.GetInfo()).armourType == ArmourItemInfo.Type.Torso;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef t1, ItemDef t2) 
				{
					return t1.GetInfo().sellPrice.CompareTo(t2.GetInfo().sellPrice);
				});
			
				EquipArmour(defs[0]);
			}
			else
			{
				torsoId = -1;
				OnUpdated();
				
				if(onHeroEquipmentUpdated != null)
					onHeroEquipmentUpdated( true);
			}
		}
		else if(slotId == armsId)
		{
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour)
			.FindAll(delegate(ItemDef obj)
			{
				return ((ArmourItemInfo)obj.GetInfo()).armourType == ArmourItemInfo.Type.Arms;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef a1, ItemDef a2) 
				{
					return a1.GetInfo().sellPrice.CompareTo(a2.GetInfo().sellPrice);
				});
			
				EquipArmour(defs[0]);
			}
			else
			{
				// The arms, hands and legs branches clear the slot and call only OnUpdated,
				// without onHeroEquipmentUpdated.
				armsId = -1;
				OnUpdated();
			}
		}
		else if(slotId == handsId)
		{
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour)
			.FindAll(delegate(ItemDef obj)
			{
				return ((ArmourItemInfo)obj.GetInfo()).armourType == ArmourItemInfo.Type.Hands;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef h1, ItemDef h2) 
				{
					return h1.GetInfo().sellPrice.CompareTo(h2.GetInfo().sellPrice);
				});
			
				EquipArmour(defs[0]);
			}
			else
			{
				handsId = -1;
				OnUpdated();
			}
		}
		else if(slotId == legsId)
		{
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour)
			.FindAll(delegate(ItemDef obj)
			{
				return ((ArmourItemInfo)obj.GetInfo()).armourType == ArmourItemInfo.Type.Legs;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef a1, ItemDef a2) 
				{
					return a1.GetInfo().sellPrice.CompareTo(a2.GetInfo().sellPrice);
				});
			
				EquipArmour(defs[0]);
			}
			else
			{
				legsId = -1;
				OnUpdated();
			}
		}
		else if(slotId == weaponId)
		{
			// Repeats FindSword's cheapest-sword search inline, then equips the result through
			// EquipWeapon.
			List<ItemDef> defs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Weapon)
			.FindAll(delegate(ItemDef obj)
			{
				return ((WeaponInfo)obj.GetInfo()).weaponType == WeaponInfo.Type.Sword;
			});
			
			if(defs.Count > 0)
			{
				// Sort them by their sell price
				defs.Sort(delegate(ItemDef a1, ItemDef a2) 
				{
					return a1.GetInfo().sellPrice.CompareTo(a2.GetInfo().sellPrice);
				});
			
				EquipWeapon(defs[0]);
			}
			else
			{
				weaponId = -1;
				OnUpdated();
			}
		}
	}
	
	public bool HasEquipped(ItemDef itemDef)
	{
		// An item with inventory id -1 is reported as not equipped, because -1 also marks empty
		// slots and would match any of them.
		if(itemDef.inventoryId == -1)
			return false;
		
		return itemDef.inventoryId == helmetId ||
			   itemDef.inventoryId == torsoId  ||
			   itemDef.inventoryId == armsId   ||
			   itemDef.inventoryId == handsId  ||
			   itemDef.inventoryId == legsId   ||
			   itemDef.inventoryId == weaponId;
	}
	
	/// <summary>
	/// Only the five armour slots count; an empty weapon slot does not make this true.
	/// </summary>
	public bool HasEmptySlot()
	{
		return helmetId == -1 ||
			   torsoId  == -1 ||
			   armsId   == -1 ||
			   handsId  == -1 ||
			   legsId   == -1;
	}
}
/// <summary>
/// Carries resolved item objects rather than ids, under the keys he, t, a, ha, l and w; level is
/// neither read nor written by the JSON methods.
/// </summary>
public class HeroInstanceDef : IJSONEncodable, IJSONEntity
{
	public XPLevel				level;
	
	/// <summary>
	/// Slots start as empty ItemDef objects rather than null, so a slot left unset by
	/// CreateExternalDef still holds an object.
	/// </summary>
	public ItemDef				helmet				= new ItemDef();
	public ItemDef				torso				= new ItemDef();
	public ItemDef				arms				= new ItemDef();
	public ItemDef				hands				= new ItemDef();
	public ItemDef				legs				= new ItemDef();
	public ItemDef				weapon				= new ItemDef();
	
	public void PopulateFromJSON(JSONWrapper json)
	{
		// These keys must match ConvertToJSON; here "t" and "a" mean torso and arms.
		json.Get<ItemDef>("he", ref helmet);
		json.Get<ItemDef>("t", ref torso);
		json.Get<ItemDef>("a", ref arms);
		json.Get<ItemDef>("ha", ref hands);
		json.Get<ItemDef>("l", ref legs);
		json.Get<ItemDef>("w", ref weapon);
	}
	
		public string ConvertToJSON()
	{
		JSONWrapper json = new JSONWrapper();

		json.Put("he", helmet);
		json.Put("t", torso);
		json.Put("a", arms);
		json.Put("ha", hands);
		json.Put("l", legs);
		json.Put("w", weapon);
		
		return json.ConvertToJSON();
	}
}
