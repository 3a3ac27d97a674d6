/*
 * Ambush level that reads the base level fields, then its own capacity value.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class AmbushLevel : PlaceableLevel
	{
		public int capacity;

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("capacity", ref capacity);
		}
	}
}
