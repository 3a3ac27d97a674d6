/*
 * Boulder trunk level that reads the base level fields, then an integer damage.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class BoulderTrunkLevel : PlaceableLevel
	{
		public int damage;

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("damage", ref damage);
		}
	}
}
