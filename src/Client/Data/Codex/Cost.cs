/*
 * Describes a price in gold, crystal, Arclite, an inventory item or training-camp troops, and
 * stores it as JSON under short keys. CheckCost decides whether one cost can be paid, and HasCosts
 * applies it to a whole list. SpendCosts deducts a list but checks nothing itself, so callers run
 * HasCosts first. GetDetails turns a list into display text.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class Cost : IJSONEncodable, IJSONEntity
	{
		public enum Type
		{
			Gold,
			Crystal,
			Item,
      Unit,
			Arclite
		}

		public string targetType;
		public int targetId;
		public int amount;
		public Type type;
	
		public Cost()
		{
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			// A missing or unreadable "t" key falls back to Gold, which fits ConvertToJSON writing
			// the enum name.
			type = json.GetEnum("t", Type.Gold);

			json.Get("tt", ref targetType);
			json.Get("ti", ref targetId);
			json.Get("a", ref amount);
		}

		public virtual string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			json.Put("t", type.ToString());
			json.Put("tt", targetType);
			json.Put("ti", targetId);
			json.Put("a", amount);
			return json.ConvertToJSON();
		}

		public static bool CheckCost(FreezerUserData3 userData, Cost cost)
		{
			switch (cost.type)
			{
			case Type.Gold:
				return userData.resources.gold.CanSpend(cost.amount);
			case Type.Crystal:
				return userData.resources.crystal.CanSpend(cost.amount);
			case Type.Arclite:
				// Arclite is paid from alliance shards, so a player outside an alliance can never
				// afford it.
				return userData.IsInAlliance() && userData.alliance.shards >= cost.amount;
			case Type.Item:
				return userData.inventory.GetAmountOfItem(cost.targetId) >= cost.amount;
			case Type.Unit:
				// The camp null check comes first, so a village without a training camp fails
				// instead of throwing.
				return userData.village.GetTrainingCamp() != null && userData.village.GetTrainingCamp().GetAmountOfTroops(EnumUtils.ParseEnum<UnitInfo.Type>(cost.targetType)) >= cost.amount;
			}
			return false;
		}

		public static bool CanSpendCost(FreezerUserData3 userData, Cost cost)
		{
			switch (cost.type)
			{
			case Type.Item:
				return userData.inventory.GetAmountOfItemUnequipped(cost.targetId) >= cost.amount;
			}
			return true;
		}

		public static bool HasCosts(FreezerUserData3 userData, List<Cost> costs)
		{
			// Stops at the first cost that fails; an empty list counts as affordable.
			foreach (Cost cost in costs)
			{
				if (!CheckCost(userData, cost))
				{
					return false;
				}
			}
			return true;
		}

		public static void SpendCosts(FreezerUserData3 userData, List<Cost> costs, string log)
		{
			foreach (Cost cost in costs)
			{
				SpendCost(userData, cost, log);
			}
		}

		private static void SpendCost(FreezerUserData3 userData, Cost cost, string log)
		{
			switch (cost.type)
			{
			case Cost.Type.Gold:
				// Gold and crystal go through commands on the global client's user data, not the
				// userData argument; Arclite has no case and is not deducted.
				ClientManager.client.userData.SubmitCommand(new SpendGoldCommand { amount = cost.amount, log = log } );
        break;
			case Cost.Type.Crystal:
				ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand { amount = cost.amount, log = log } );
        break;
			case Cost.Type.Item:
				for (int i = cost.amount; i > 0; i--)
				{
					userData.inventory.RemoveAmountOfItem(cost.targetId, 1);
				}
        break;
			case Cost.Type.Unit:
				List<UnitIndDef> units = new List<UnitIndDef>();
				// Takes the first amount matching troops in list order, so there must be at least
				// that many.
				List<UnitIndDef> troops = userData.village.GetTrainingCamp().GetTroops().FindAll(obj => obj.type == EnumUtils.ParseEnum<UnitInfo.Type>(cost.targetType));

				for (int i = 0; i < cost.amount; i++)
				{
					units.Add(troops[i]);
				}
				userData.village.GetTrainingCamp().RemoveTroops(units);
        break;
			}
		}

		public static string GetDetails(List<Cost> costs)
		{
			string details = string.Empty;

			for (int i = 0; i < costs.Count; i++)
			{
				Cost cost = costs[i];
				switch (cost.type)
				{
				case Type.Gold:
					details += cost.amount + " Gold";
			    break;
				case Type.Crystal:
					details += cost.amount + " Skylithium Crystal";
			    break;
				case Type.Item:
					details += cost.amount + CodexItems.instance.GetItem(cost.targetId).name + (cost.amount == 1 ? string.Empty : "s");
			    break;
				case Type.Unit:
					details += cost.amount + CodexUnits.instance.Get(EnumUtils.ParseEnum<UnitInfo.Type>(cost.targetType)).name + (cost.amount == 1 ? string.Empty : "s");
			    break;
				}

				// A separator goes after every entry but the last, e.g. 100 Gold and 5 Crystal
				// give "100 Gold, 5 Skylithium Crystal".
				if (i != costs.Count - 1)
				{
					details += ", ";
				}
			}
			return details;
		}
	}
}
