/*
 * Root trap level that reads the base level fields, then a float damage.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class RootTrapLevel : PlaceableLevel
	{
		public float damage;

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("damage", ref damage);
		}
	}
}
