/*
 * Forest tower level that reads the base level fields, then an insideCapacity count.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class ForestTowerLevel : PlaceableLevel
	{
		public int insideCapacity;

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("insideCapacity", ref insideCapacity);
		}
	}
}
