/*
 * Placeable for the forest tower that keeps its def as a ForestTowerPlaceableDef and exposes the
 * def's level info and its inside and nest unit lists.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

public class ForestTowerPlaceable : Placeable {
	ForestTowerPlaceableDef towerDef;

	public ForestTowerLevel forestTowerLevelInfo
	{
		get {
			return codex.levels[level] as ForestTowerLevel;
		}
	}
	
	public ForestTowerLevel forestTowerNextLevelInfo
	{
		get {
			// Returns null at the top level: with three levels, level 2 has no next level.
			if (level < codex.levels.Count - 1)
			{
				return codex.levels[level+1] as ForestTowerLevel;
			}
			return null;
		}
	}

	public List<PlaceableDef> insideUnits
	{
		get {
			return towerDef.insideUnits;
		}
		set {
			// The setters replace the lists on the def itself, so the change is kept there.
			towerDef.insideUnits = value;
		}
	}

	public List<PlaceableDef> nestUnits
	{
		get {
			return towerDef.nestUnits;
		}
		set {
			towerDef.nestUnits = value;
		}
	}

	public override HexEntityDef definition 
	{
		get {
			return towerDef;
		}
		set {
			// A def of any other type becomes null through the as cast.
			towerDef = value as ForestTowerPlaceableDef;
		}
	}

	public override void Init (HexEntityDef def)
	{
		// Set before base.Init, so the typed def is already in place while the base initializes.
		towerDef = def as ForestTowerPlaceableDef;
		base.Init(def);
	}
}
