/*
 * Builds the item catalogue from one JSON payload: typed lists for weapons, arrows, armour and
 * blueprints, plus a combined allItems list for generic lookups. PopulateFromJSON clears every
 * list, refills them, links each blueprint to its target item, boost or enchantment, resets the id
 * cache, saves the payload to PlayerPrefs and fires OnUpdate. Blueprint links for boosts and
 * enchantments read CodexBoosts and CodexEnchantments at that moment, so those codices need their
 * data first. GetItem serves ids below 5000 through a lazily filled array cache.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexItems : IJSONEntity
	{
		public static readonly CodexItems instance = new CodexItems();
		
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		/// <summary>
		/// Starting ids from the iH and iS keys; PopulateFromJSON does not clear them along with
		/// the lists.
		/// </summary>
		private int initHelmet = 0;
		private int initSword;

		private List<SwordInfo> swords = new List<SwordInfo>();
		private List<StaffInfo> staffs = new List<StaffInfo>();
		private List<ArrowInfo> arrows = new List<ArrowInfo>();
		private List<BowInfo> bows = new List<BowInfo>();
		private List<HammerInfo> hammers = new List<HammerInfo>();
		
		private List<BlueprintInfo> blueprintItems = new List<BlueprintInfo>();

		private List<ArmourSetInfo> armourSets = new List<ArmourSetInfo>();
		private List<ArmourItemInfo> armourItems = new List<ArmourItemInfo>();
		
		private List<ItemInfo> items = new List<ItemInfo>();

		/// <summary>
		/// Combined list in load order: swords, staffs, bows, hammers, arrows, armour items, items,
		/// then blueprints; armour sets are not included. If ids repeat across lists, lookups
		/// return the first match in this order.
		/// </summary>
		private List<ItemInfo> allItems = new List<ItemInfo>();
		/// <summary>
		/// Indexed by item id for ids 0 to 4999; a slot stays null until GetItem finds that id, and
		/// the whole array is replaced on each load.
		/// </summary>
		private ItemInfo[] cachedInfos = new ItemInfo[5000];

		#endregion

		public CodexItems()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexItems", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexItems", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");

			json.Get("iH", ref initHelmet);
			json.Get("iS", ref initSword);

			swords.Clear();
			staffs.Clear();
			arrows.Clear();
			bows.Clear();
			hammers.Clear();
			blueprintItems.Clear();
			armourSets.Clear();
			armourItems.Clear();
			items.Clear();
			allItems.Clear();
			
			this.version = json.GetInt("version", 0);

			json.Get<SwordInfo>("swords", ref swords);
			swords.ForEach(obj => allItems.Add(obj));
			json.Get<StaffInfo>("staffs", ref staffs);
			staffs.ForEach(obj => allItems.Add(obj));
			json.Get<BowInfo>("bows", ref bows);
			bows.ForEach(obj => allItems.Add(obj));
			json.Get<HammerInfo>("hammers", ref hammers);
			hammers.ForEach(obj => allItems.Add(obj));
			json.Get<ArrowInfo>("arrows", ref arrows);
			arrows.ForEach(obj => allItems.Add(obj));

			json.Get<ArmourSetInfo>("armourSets", ref armourSets);
			
			json.Get<ArmourItemInfo>("armourItems", ref armourItems);
			armourItems.ForEach(obj => allItems.Add(obj));

			json.Get<ItemInfo>("items", ref items);
			items.ForEach(obj => allItems.Add(obj));

			json.Get<BlueprintInfo>("blueprintItems", ref blueprintItems);
			blueprintItems.ForEach(obj => allItems.Add(obj));
			// Runs after every list has been added to allItems, so item lookups here see all
			// items; an unmatched id leaves the blueprint unlinked.
			blueprintItems.ForEach(blueprintInfo =>
			{
				switch(blueprintInfo.type)
				{
					case BlueprintInfo.Type.ApothecaryItem:
						ItemInfo apothecaryItemInfo = allItems.Find(obj => obj.id == blueprintInfo.itemId);
						if(apothecaryItemInfo != null) blueprintInfo.SetBlueprintLaboratoryItem(apothecaryItemInfo);
						break;
					case BlueprintInfo.Type.ArmouryItem:
						ItemInfo armouryItemInfo = allItems.Find(obj => obj.id == blueprintInfo.itemId);
						if(armouryItemInfo != null) blueprintInfo.SetBlueprintArmouryItem(armouryItemInfo);
						break;
					case BlueprintInfo.Type.Boost:
						// Reading CodexBoosts.instance first builds that codex from its own
						// PlayerPrefs copy if it was not yet created.
						BoostInfo boostInfo = CodexBoosts.instance.GetBoost(blueprintInfo.itemId);
						if(boostInfo != null) blueprintInfo.SetBlueprintBoost(boostInfo);
						break;
					case BlueprintInfo.Type.Enchantment:
						EnchantmentInfo enchantmentInfo = CodexEnchantments.instance.GetEnchantment(blueprintInfo.itemId);
						if(enchantmentInfo != null) blueprintInfo.SetBlueprintEnchantment(enchantmentInfo);
						break;
				}
			});
			
			// Replaced so that ids cached from the previous payload cannot return items that were
			// since reloaded.
			cachedInfos = new ItemInfo[5000];
			
			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
		
		public List<ItemInfo> GetAllItems()
		{
			return allItems;
		}
		
		public int GetInitHelmetId()
		{
			return initHelmet;
		}
		
		public int GetInitSwordId()
		{
			return initSword;
		}

		public SwordInfo GetSword(int id)
		{
			SwordInfo sword = swords.Find(obj => obj.id == id);
			return sword;
		}

		public BowInfo GetBow(int id)
		{
			BowInfo bow = bows.Find(obj => obj.id == id);
			return bow;
		}
		
		public StaffInfo GetStaff(int id)
		{
			StaffInfo staff = staffs.Find(obj => obj.id == id);
			return staff;
		}

		public HammerInfo GetHammer(int id)
		{
			HammerInfo hammer = hammers.Find(obj => obj.id == id);
			return hammer;
		}

		public ArrowInfo GetArrow(int id)
		{
			ArrowInfo arrow = arrows.Find(obj => obj.id == id);
			return arrow;
		}

		public ArmourItemInfo GetArmourItem(int id)
		{
			ArmourItemInfo armourItem = armourItems.Find(obj => obj.id == id);
			return armourItem;
		}

		public ArmourSetInfo GetArmourSet(int id)
		{
			ArmourSetInfo armourSet = armourSets.Find(obj => obj.id == id);
			return armourSet;
		}
		
		public List<ItemInfo> GetItemsByType(ItemInfo.Type type)
		{
			List<ItemInfo> infos = allItems.FindAll(obj => obj.type == type);
			return infos;
		}
		
		public List<BlueprintInfo> GetBlueprintItems()
		{
			return blueprintItems;
		}
		
		public BlueprintInfo GetBlueprintItem(int id)
		{
			return blueprintItems.Find(obj => obj.id == id);
		}
		
		public ItemInfo GetItem(int id)
		{
			if(id < 0) return null;
			// Ids from 5000 up bypass the array and scan allItems on every call.
			if(id >= cachedInfos.Length) return allItems.Find(obj => obj.id == id);
			// A miss stores null, which this check cannot tell from an empty slot, so a missing id
			// scans allItems on every call; a found id, e.g. GetItem(12), scans once and then
			// returns slot 12 directly.
			if(cachedInfos[id] != null) return cachedInfos[id];
			ItemInfo item = allItems.Find(obj => obj.id == id);
			cachedInfos[id] = item;
			return item;
		}
		
		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
