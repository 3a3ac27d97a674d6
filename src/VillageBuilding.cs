/*
 * Base for village buildings on the hex grid. Init stores the def as a VillageBuildingDef before
 * passing it to HexEntity, and level, codex and the level infos derive from it. The model refresh
 * activates each segment only while the level lies in its inclusive range; it runs on ApplyDef,
 * ForceRefresh and after Upgrade, which then raises onUpgraded. Static helpers map numeric ids to
 * a def type and to an instantiated prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Client.Data;
using Client.Data.Codex;

public class VillageBuilding : HexEntity 
{
    public List<VillageBuildingSegment> segments;
    public InputElement inputElement;

    VillageBuildingDef villageBuildingDef;

    public event Action onUpgraded;

    public int level
    {
        get { return definition.level; }
    }

    public virtual VillageBuildingDef definition
    {
        get { return villageBuildingDef; }
        set { villageBuildingDef = value; }
    }

    public virtual VillageBuildingInfo codex
    {
        get { return villageBuildingDef.GetInfo(); }
    }

    public virtual VillageBuildingLevel levelInfo
    {
        // Levels are indexed directly by level, so level 0 reads the first entry.
        get { return codex.levels[level]; }
    }

    public virtual VillageBuildingLevel nextLevelInfo
    {
        get
        {
            // Returns null at the top level: with 3 levels, level 2 has no next level.
            if (level < codex.levels.Count - 1)
            {
                return codex.levels[level + 1];
            }

            return null;
        }
    }

    public override void Init(HexEntityDef def)
    {
        // The as-cast leaves the definition null when def is not a VillageBuildingDef.
        villageBuildingDef = def as VillageBuildingDef;

        base.Init(def);
    }

    public override void ApplyDef()
    {
        RefreshModel();
    }

	public void ForceRefresh(){
		RefreshModel ();
	}
	
    public virtual void Upgrade()
    {
        // The def is upgraded first, so RefreshModel and onUpgraded listeners both see the new
        // level.
        villageBuildingDef.Upgrade();

        RefreshModel();

        if (onUpgraded != null)
        {
            onUpgraded();
        }
    }

    protected virtual void RefreshModel()
    {
        segments.ForEach(delegate(VillageBuildingSegment obj)
        {
            // Bounds are inclusive: a segment with min 1 and max 2 shows at levels 1 and 2 and
            // hides at 0 and 3.
            obj.gameObject.SetActive(level >= obj.minLevel && level <= obj.maxLevel);
        });
    }

    public static VillageBuildingDef GetDefinition(int id)
    {
        // Ids 2 and 3 get specialised defs; any other id gets a plain VillageBuildingDef.
        switch (id)
        {
            case 2:
                return new BarracksDef();

            case 3:
                return new TrainingCampDef();
        }

        return new VillageBuildingDef();
    }

    public static GameObject GetPrefab(int id)
    {
        GameObject o = null;

        // Only ids 0, 1, 2, 3 and 6 map to a resource; other ids and failed loads return null.
        switch (id)
        {           
            //Headquarters
            case 0:
                o = Resources.Load("Prefabs/Village/VillageHeadquarters") as GameObject;
                break;

            //Laboratory
            case 1:
                o = Resources.Load("Prefabs/Village/VillageHeadquarters") as GameObject;
                break;                    

            //Barracks
            case 2:
                o = Resources.Load("Prefabs/Village/VillageHeadquarters") as GameObject;
                break;

            //Training Camp
            case 3:
                o = Resources.Load("Prefabs/Village/VillageHeadquarters") as GameObject;
                break;

            //forge
            case 6:
                o = Resources.Load("Prefabs/Village/VillageArmoury") as GameObject;
                break;
        }

        if (o == null)
        {
            return null;
        }

        // The copy is placed at the prefab's own stored position and rotation.
        return Instantiate(o, o.transform.position, o.transform.rotation) as GameObject;
    }
}
