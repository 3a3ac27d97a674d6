/*
 * Represents a placed defence or unit on the hex grid whose state lives in a PlaceableDef. level
 * reads and writes that def, codex fetches the type's data from CodexDefences by id, and levelInfo
 * and nextLevelInfo index its level list. Init must run first to store the def and the rotation
 * that ApplyDef rebuilds from. Static helpers pick a def class per type, load and clone prefabs
 * from Resources, and destroy placed instances.
 */
using UnityEngine;
using System.Collections;
using Client.Data.Codex;

public class Placeable : HexEntity
{
	public PlaceableInfo.Type id;
	
	/// <summary>
	/// Reads and writes through the def, so Init must have run first.
	/// </summary>
	public int level
	{
		get { return definition.level; }
		set { definition.level = value; }
	}

	public override HexEntityDef definition
	{
		get { return placeableDef; }
		// Anything that isn't a PlaceableDef is stored as null.
		set { placeableDef = value as PlaceableDef; }
	}
	
	public PlaceableDef myPlaceableDef
	{
		get { return placeableDef; }
		// The setter discards its value.
		set { }
	}
	
	public virtual PlaceableInfo codex
	{
		get { return CodexDefences.instance.Get(id); }
	}

	public virtual PlaceableLevel levelInfo
	{
		// Clamps to the last level: with 3 levels, level 5 gives levels[2] and level 1 gives
		// levels[1].
		get { return level < codex.levels.Count ? codex.levels[level] : codex.levels[codex.levels.Count - 1]; }
	}
	
	public virtual PlaceableLevel nextLevelInfo
	{
		// Null at the top level: with 3 levels, level 1 gives levels[2] and level 2 gives null.
		get { return level < codex.levels.Count - 1 ? codex.levels[level+1] : null; }
	}

	public Transform inGameCameraLocation;
	
	private Quaternion defaultRotation;
	private int previousLevel;
	private PlaceableDef placeableDef;
	private bool isResizing = false;
	
	public override void Init(HexEntityDef def)
	{
		// Captured before base.Init, so ApplyDef rotates from the local rotation the object had
		// when Init began.
		defaultRotation = transform.localRotation;
		placeableDef = def as PlaceableDef;
		positionFlags = placeableDef.GetInfo().positionFlags;
		
		base.Init (def);
	}
	
	public override void ApplyDef ()
	{
		// Resetting first keeps repeated calls from stacking rotations; hexRotation degrees about
		// Y are applied from scratch each time.
		transform.localRotation = defaultRotation;
		
		transform.Rotate(Vector3.up, hexRotation);
	}

	IEnumerator Start()
	{
		// The resize check runs once, a second after start, so ResizeCollider must be called
		// before then to have any effect.
		yield return new WaitForSeconds(1);
		
		if (isResizing)
		{
			switch (id)
			{
			case PlaceableInfo.Type.Archer:
				// Archer capsules halve, e.g. radius 2 becomes 1, and root traps grow by half;
				// other types keep their size.
				GetComponent<CapsuleCollider>().radius *= 0.5f;
				break;
				
			case PlaceableInfo.Type.RootTrap:
				GetComponent<CapsuleCollider>().radius *= 1.5f;
				break;
			}
		}
	}

	public void ResizeCollider()
	{
		isResizing = true;	
	}
	
	public static PlaceableDef CreateDefinition(PlaceableInfo.Type id)
	{
		switch(id)
		{
			// Two types get their own def classes; every other type gets a plain PlaceableDef.
			case PlaceableInfo.Type.AmbushBush: return new AmbushPlaceableDef();
			case PlaceableInfo.Type.ForestTower: return new ForestTowerPlaceableDef();
		}
		
		return new PlaceableDef();
	}
	
	public static GameObject GetPrefab(PlaceableInfo.Type id)
	{
		var go = GetResource(id);
		// Clones at the prefab's own position and rotation. The id must be a type that GetResource
		// maps, since an unmapped type gives null.
		return (GameObject) Instantiate(go, go.transform.position, go.transform.rotation);
	}
	
	public static void DestroyPrefab(Placeable placeable)
	{
		DestroyPrefab(placeable, false);
	}
	
	public static void DestroyPrefab(Placeable placeable, bool isInstant)
	{
		// Unless the call is instant, the first Attackable found in the children is cleared up
		// before destruction.
		if(!isInstant)
		{
			var attackable = placeable.GetComponentInChildren<Attackable>();
			if(attackable != null) {
				attackable.ClearUp();
			}
		}
		
		// Destroys targetObject from the base class, which is not necessarily this component's own
		// object.
		Destroy(placeable.targetObject);
	}
	
	private static GameObject GetResource(PlaceableInfo.Type id)
	{
		// Paths are relative to a Resources folder and start under Prefabs/.
		var f = "Prefabs/";
		
		GameObject obj = null;
		
		// A type with no case, or a path that loads nothing or loads something that is not a
		// GameObject, leaves obj null.
		switch(id)
		{
			case PlaceableInfo.Type.ForestTower: obj = Resources.Load(f + "Forest/Defences/ForestTower") as GameObject; break;
			case PlaceableInfo.Type.LogWall: obj = Resources.Load(f + "Forest/Defences/Walls/LogWall") as GameObject; break;
			case PlaceableInfo.Type.RockWall: obj = Resources.Load(f + "Forest/Defences/Walls/RockWall") as GameObject; break;
			
			case PlaceableInfo.Type.Soldier: obj = Resources.Load(f + "Forest/People/ForestSoldier") as GameObject; break;
				
			case PlaceableInfo.Type.Archer: obj = Resources.Load(f + "Forest/People/ForestArcher") as GameObject; break;
			case PlaceableInfo.Type.Mage: obj = Resources.Load(f + "Forest/People/ForestMage") as GameObject; break;
			
			case PlaceableInfo.Type.AmbushBush: obj = Resources.Load(f + "Forest/Defences/Shrubbery/AmbushBush") as GameObject; break;
			
			case PlaceableInfo.Type.RootTrap: obj = Resources.Load(f + "Forest/Defences/RootTrap") as GameObject; break;
			
			case PlaceableInfo.Type.BoulderTrunk: obj = Resources.Load(f + "Forest/Defences/Turrets/BoulderCannon") as GameObject; break;
			case PlaceableInfo.Type.LeafBomb: obj = Resources.Load(f + "Forest/Defences/Mine") as GameObject; break;
				
			case PlaceableInfo.Type.BluestoneWall: obj = Resources.Load(f + "Forest/Defences/Walls/BluestoneWall") as GameObject; break;
			case PlaceableInfo.Type.FloorSpikes: obj = Resources.Load(f + "Forest/Defences/Traps/FloorSpikes") as GameObject; break;

			case PlaceableInfo.Type.ArrowTurret: obj = Resources.Load(f + "Forest/Defences/Turrets/ArrowTurret") as GameObject; break;
				
			case PlaceableInfo.Type.CorruptedAgent: obj = Resources.Load(f + "Forest/People/CorruptedAgent") as GameObject; break;
				
			case PlaceableInfo.Type.Champion: obj = Resources.Load(f + "Forest/People/ForestChampion") as GameObject; break;

			case PlaceableInfo.Type.CrystalOutcrop: obj = Resources.Load(f + "Forest/CrystalOutcrop") as GameObject; break;
			
			case PlaceableInfo.Type.Kingsreed: obj = Resources.Load(f + "Forest/Plants/Kingsreed") as GameObject; break;
			case PlaceableInfo.Type.Starbloom: obj = Resources.Load(f + "Forest/Plants/Starbloom") as GameObject; break;
				
			case PlaceableInfo.Type.BriathornBoss: obj = Resources.Load(f + "Forest/Defences/BriathornBoss") as GameObject; break;
			
			case PlaceableInfo.Type.BoltTurret: obj = Resources.Load(f + "Forest/Defences/Turrets/BoltTurret") as GameObject; break;
			
			case PlaceableInfo.Type.GateDevice: obj = Resources.Load(f + "Forest/Defences/Gate/GateDevice") as GameObject; break;
			case PlaceableInfo.Type.ThornWall: obj = Resources.Load(f + "Forest/Defences/Walls/ThornWall") as GameObject; break;
			
			case PlaceableInfo.Type.ArcliteShard: obj = Resources.Load(f + "Forest/ArcliteShard") as GameObject; break;
			
			case PlaceableInfo.Type.Dragon: obj = Resources.Load(f + "Forest/Defences/CommonDragon") as GameObject; break;
			case PlaceableInfo.Type.RareDragon: obj = Resources.Load(f + "Forest/Defences/RareDragon") as GameObject; break;
				
		}
		
		return obj;
	}
}
