/*
 * Placeable level that returns the BoostSlots stat's amount1 truncated to an int, or 0 when the
 * stat is absent.
 */
using UnityEngine;
using Client.Data.Codex;

public class PlaceableLevel : Level
{
	public override void PopulateFromJSON(JSONWrapper json)
	{
		base.PopulateFromJSON(json);
	}

	public int GetBoostSlots()
	{
		GenericStat stat = GetStat(GenericStat.Type.BoostSlots);

		if (stat != null)
		{
			return (int) stat.amount1;
		}

		return 0;
	}
}
