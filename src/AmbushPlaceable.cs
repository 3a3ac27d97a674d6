/*
 * Placeable for ambush entities that keeps its definition typed as AmbushPlaceableDef and reads
 * its current and next level entries from the codex by level index.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

public class AmbushPlaceable : Placeable
{	
	AmbushPlaceableDef ambushDef;
	public override HexEntityDef definition
	{
		get { return this.ambushDef; }
		set { this.ambushDef = value as AmbushPlaceableDef; }
	}

	public List<PlaceableDef> insideUnits
	{
		get { return this.ambushDef.insideUnits; }
		set { this.ambushDef.insideUnits = value; }
	}

	public AmbushLevel ambushLevelInfo
	{
		get
		{
			return this.codex.levels [this.level] as AmbushLevel;
		}
	}

    public AmbushLevel ambushNextLevelInfo
    {
        get
        {
            // Returns null at the last level: with three levels, level 2 has no next entry.
            if (this.level < this.codex.levels.Count - 1)
            {
				return this.codex.levels[this.level + 1] as AmbushLevel;
            }

            return null;
        }
    }

	public override void Init(HexEntityDef def)
	{
		this.ambushDef = def as AmbushPlaceableDef;
		base.Init (def);
	}
}
