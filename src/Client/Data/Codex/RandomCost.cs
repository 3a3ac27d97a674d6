/*
 * A cost template whose resource type, target and amount are drawn at random when a concrete Cost
 * is generated. GenerateCost copies the type, picks one entry from each non-empty target list, and
 * rolls the amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class RandomCost : IJSONEncodable, IJSONEntity
	{
		public enum Type
		{
			Gold,
			Crystal,
			Item,
			Unit
		}

		public Type			type;
		public List<string>	targetTypes		= new List<string>();
		public List<int>	targetIds		= new List<int>();
		public int			minAmount;
		public int			maxAmount;

		public void PopulateFromJSON(JSONWrapper json)
		{
			type = json.GetEnum("t", Type.Gold);
			
			targetTypes.Clear();
			json.Get("tt", ref targetTypes);
			
			targetIds.Clear();
			json.Get("ti", ref targetIds);
			
			json.Get("mi", ref minAmount);
			json.Get("ma", ref maxAmount);
		}

		public virtual string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			
			return json.ConvertToJSON();
		}

		public Cost GenerateCost()
		{
			Cost cost = new Cost();
			// The cast maps by numeric value, so Gold, Crystal, Item and Unit become the Cost.Type
			// members at positions 0 to 3.
			cost.type = (Cost.Type) type;

			if (targetTypes.Count > 0)
			{
				int typeId = Random.Range(0, targetTypes.Count);
				cost.targetType = targetTypes[typeId];
			}

			if (targetIds.Count > 0)
			{
				int typeId = Random.Range(0, targetIds.Count);
				cost.targetId = targetIds[typeId];
			}

			// UnityEngine's integer Random.Range excludes the maximum: min 5 and max 10 yields 5
			// to 9. Equal bounds return min.
			cost.amount = Random.Range(minAmount, maxAmount);

			return cost;
		}
	}
}
