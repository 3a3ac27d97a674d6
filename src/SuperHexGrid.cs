/*
 * Combines the Hex objects of one or more grids into one lookup used to place, move and rotate
 * multi-cell entities. An entity covers its origin cell plus baseOffsets rotated by hexRotation,
 * and claims each cell by writing its uid as ownership, where 0 means free. Moves and rotations
 * gather the target footprint first and commit only when every cell is available. Recolouring goes
 * back through each hex's own HexGrid. FinaliseHexes must run after AddHexes before
 * GetRandomWalkableHex is used.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SuperHexGrid {

	private List<Hex> hexes = new List<Hex>();
	private List<Hex> walkableHexes = new List<Hex>();

	public SuperHexGrid(){
		
	}

	//start_additional

	public int GetHexCount(){
		return hexes.Count;
	}

	public bool HandleInputMove(Vector3 loc, HexEntity hexEntity){
		return MoveHexEntity(hexEntity, loc);
	}

	public bool MoveHexEntity(HexEntity hexEntity, Vector3 newLocation){
		// Returns false without doing anything when the target cell has the same coordinates as
		// the current one.
		HexVector newHexPos = HexGrid.GetHexVectorAtLocation(newLocation, Space.World);
		if(hexEntity.hexPosition == newHexPos){
			return false;
		}

		List<Hex> foundHexes = GetHexEntityBaseHexes(newHexPos, hexEntity.baseOffsets, hexEntity.hexRotation, hexEntity.uid);
		int posFlag = hexEntity.GetPositionFlags();

		// Drops cells whose positionFlag shares no bit with the entity's flags; for example, flags
		// of 1 reject a cell flagged 2.
		foundHexes.RemoveAll((Hex hex) => { return (posFlag & hex.positionFlag) == 0; });

		// Commits only if the origin and every offset survived, in which case foundHexes[0] is the
		// origin and the tween targets it.
		if(foundHexes.Count == hexEntity.baseOffsets.Count + 1){
			ResetHighlight(hexEntity);

			//remove from grid first
			List<Hex> oldHexes = GetHexEntityBaseHexes(hexEntity.hexPosition, hexEntity.baseOffsets, hexEntity.hexRotation, hexEntity.uid);
			// Old cells are released before new ones are claimed, so cells in both footprints end
			// up owned.
			oldHexes.ForEach((Hex hex) => { UpdateHex(hex, 0, true); });

			//update position
			hexEntity.hexPosition = newHexPos;

			//then add to grid
			foundHexes.ForEach((Hex hex) => { UpdateHex(hex, hexEntity.uid, true); });

			iTween.MoveTo (hexEntity.targetObject, iTween.Hash (
				"time", 0.30f, 
				"position", foundHexes[0].globalLoc, 
				"ease", iTween.EaseType.easeInOutSine
			));

			SetHighlight(hexEntity);
			return true;
		}
		return false;
	}

	public bool CanRotateHexEntity(HexEntity hexEntity, int dir){
		// Any sum of 360 or more becomes 0 and a negative sum gains 360, so 0 - 60 gives 300.
		int newRotation = hexEntity.hexRotation + hexEntity.rotationOffset * dir;
		if(newRotation >= 360){
			newRotation = 0;
		} else if(newRotation < 0) {
			newRotation+=360;
		}

		//for test
		HexVector tempPos = hexEntity.hexPosition;
		// With 120-degree steps, the pivot moves to the first offset turned by 120 degrees.
		if(hexEntity.rotationOffset == 120){
			tempPos += hexEntity.baseOffsets[0].Rotate(hexEntity.rotationOffset);
		}
		
		List<Hex> foundHexes = GetHexEntityBaseHexes(tempPos, hexEntity.baseOffsets, newRotation, hexEntity.uid);

		// Only checks; no ownership or colour changes.
		return foundHexes.Count == hexEntity.baseOffsets.Count + 1;
	}

	public void RotateHexEntity(HexEntity hexEntity, int dir){
		int newRotation = hexEntity.hexRotation + hexEntity.rotationOffset * dir;
		if(newRotation >= 360){
			newRotation = 0;
		} else if(newRotation < 0) {
			newRotation+=360;
		}

		HexVector tempPos = hexEntity.hexPosition;
		if(hexEntity.rotationOffset == 120){
			tempPos += hexEntity.baseOffsets[0].Rotate(hexEntity.rotationOffset);
		}
		List<Hex> foundHexes = GetHexEntityBaseHexes(tempPos, hexEntity.baseOffsets, newRotation, hexEntity.uid);
		if(foundHexes.Count == hexEntity.baseOffsets.Count + 1){

			ResetHighlight(hexEntity);

			//remove from grid first
			List<Hex> oldHexes = GetHexEntityBaseHexes(hexEntity.hexPosition, hexEntity.baseOffsets, hexEntity.hexRotation, hexEntity.uid);
			oldHexes.ForEach((Hex hex) => {UpdateHex(hex, 0, true);});

			//make rotation change
			hexEntity.hexPosition = tempPos;
			hexEntity.hexRotation = newRotation;
			foundHexes.ForEach((Hex hex) => { UpdateHex(hex, hexEntity.uid, true); });
			// Turns the object itself by the same step around world up.
			hexEntity.targetObject.transform.Rotate(Vector3.up, hexEntity.rotationOffset * dir, Space.World);

			SetHighlight(hexEntity);
		}
	}

	public Hex FindNearestHex(HexVector startHex){
		return FindNearestHex(startHex, new List<HexVector>());
	}

	public Hex FindNearestHex(HexVector startHex, List<HexVector> baseOffsets){
		//directions 0: North East, 1: East, 2: South East, 3: South West: 4: West, 5: North West - for reference only
		//as it says here - https://www.redblobgames.com/grids/hexagons/
		HexVector hexVec = startHex;
		if(IsRegionEmpty(hexVec, baseOffsets)){
			return GetHexAtHexVector(hexVec);
		}

		// Ring search: each ring starts at direction 4 scaled by the radius and walks six sides of
		// radius steps, so it visits every cell at that distance; at most 1 + 6 × 21 = 127 cells
		// are tested.
		int Max_Radius = 6;
		for(int radius = 1; radius <= Max_Radius; radius++){
			hexVec = startHex.Add(HexVector.direction(4).Scale(radius)); //get first item on the circle
			for(int i = 0; i < 6; i++){
				for(int j = 0; j < radius; j++){
					if(IsRegionEmpty(hexVec, baseOffsets)){
						return GetHexAtHexVector(hexVec);
					}
					hexVec = hexVec.Add(HexVector.direction(i));
				}
			}
		}
		// Max_Radius exceeded and still none found
		return null;
	}

	/// <summary>
	/// True only if every footprint cell exists, has a visibility other than 0 and is unowned;
	/// offsets are used unrotated.
	/// </summary>
	public bool IsRegionEmpty(HexVector startHex, List<HexVector> baseOffsets){
		List<HexVector> hexRepresentation = new List<HexVector>(baseOffsets);

		hexRepresentation.Add(new HexVector(0,0,0,1,1));
		while(hexRepresentation.Count > 0){
			Hex hex = GetHexAtHexVector(startHex.Add(hexRepresentation[0]));
			if(hex == null){
				return false;
			}

			if(hex.pos.visibility == 0){
				return false;
			}

			if(hex.ownership != 0){
				return false;
			}
			hexRepresentation.RemoveAt(0);
		}
		
		return true;
	}

	/// <summary>
	/// The origin is added first; rotated offsets are kept only when they exist, are free or owned
	/// by this ownership, and have visibility exactly 1. Missing cells are skipped silently, so
	/// callers compare the count with offsets.Count + 1.
	/// </summary>
	public List<Hex> GetHexEntityBaseHexes(HexVector hexPos, List<HexVector> offsets, int rotation, int ownership){
		Hex originalHex = GetHexAtHexVector(hexPos);

		if(originalHex == null){
			return new List<Hex>();
		}

		int l = offsets.Count - 1;

		List<Hex> foundHexes = new List<Hex>();

		//incase our original hex is unavailable, return nothing
		if((originalHex.ownership != 0 && originalHex.ownership != ownership) || originalHex.pos.visibility == 0){
			return foundHexes;
		}

		foundHexes.Add(originalHex);

		//handle errors on falling out of scope
		for(; l >= 0; l--){
			Hex foundHex = GetHexAtHexVector(hexPos + offsets[l].Rotate(rotation));
			if(foundHex != null){
				if(foundHex.ownership == 0 || foundHex.ownership == ownership){
					if(foundHex.pos.visibility == 1){
						foundHexes.Add(foundHex);
					}
				}
			}
		}

		return foundHexes;
	}

	/// <summary>
	/// With isRefresh false, ownership changes without recolouring.
	/// </summary>
	private void UpdateHex(Hex hex, int ownership, bool isRefresh = true){
		hex.UpdateOwnership(ownership);
		if(isRefresh){
			RefreshHex(hex);
		}
	}

	public void RefreshHex(Hex hex){
		Color32 overrideCol;
		// Occupied cells override the walkable colouring.
		if(hex.ownership > 0){
			overrideCol = GameColours.HEX_OCCUPIED;
		} else {
			overrideCol = hex.pos.walkable == 1 ? GameColours.HEX_EMPTY : GameColours.HEX_EMPTY_UNWALKABLE;
		}
		hex.grid.UpdateHexColour(hex, overrideCol);
	}

	public void RefreshHex(Hex hex, Color32 overrideCol){
		hex.grid.UpdateHexColour(hex, overrideCol);
	}

	public void RefreshHexAtPos(HexVector hexPos, Color32 overrideCol){
		Hex hex = GetHexAtHexVector(hexPos);
		if(hex != null){
			RefreshHex(hex, overrideCol);
		}
	}

	public void RefreshAllHexes(){
		hexes.ForEach((Hex hex) => { RefreshHex(hex); });
	}

	/// <summary>
	/// The parameter hides the field, so only the passed hexes are freed, and their colours are
	/// left unchanged.
	/// </summary>
	public void ResetHexes(List<Hex> hexes){
		hexes.ForEach((Hex hex) => { UpdateHex(hex, 0, false); });
	}

	public Hex GetHexAtHexVector(HexVector pos){
		return hexes.Find(delegate(Hex obj) {
			return obj.pos.x == pos.x && obj.pos.y == pos.y && obj.pos.z == pos.z;
		});
	}

	public void AddHexes(List<Hex> additionalHexes){
		hexes.AddRange(additionalHexes);
	}

	/// <summary>
	/// A snapshot; later ownership changes are not reflected, and visibility or walkable changes
	/// only show up when this runs again.
	/// </summary>
	public void FinaliseHexes(){
		//sort all relevant hexes
		walkableHexes = hexes.FindAll((Hex obj)=> { return obj.pos.walkable == 1 && obj.pos.visibility == 1; });
	}

	public Hex GetRandomHex(){
		return hexes[UnityEngine.Random.Range(0, hexes.Count)];
	}

	/// <summary>
	/// Empty until FinaliseHexes runs, and on an empty list index 0 throws.
	/// </summary>
	public Hex GetRandomWalkableHex(){
		return walkableHexes[UnityEngine.Random.Range(0, walkableHexes.Count)];
	}

	public List<Hex> GetHexesByHexEntity(HexEntity hexEntity){
		return GetHexEntityBaseHexes(hexEntity.hexPosition, hexEntity.baseOffsets, hexEntity.hexRotation, hexEntity.uid);
	}

	public void AddHexEntity(HexEntity hexEntity){
		List<Hex> foundHexes = GetHexEntityBaseHexes(hexEntity.hexPosition, hexEntity.baseOffsets, hexEntity.hexRotation, hexEntity.uid);
		foundHexes.ForEach((Hex obj) => { UpdateHex(obj, hexEntity.uid, true); });
	}

	public void RemoveHexEntity(HexEntity hexEntity){
		List<Hex> foundHexes = GetHexesByHexEntity(hexEntity);
		foundHexes.ForEach((Hex hex) => { UpdateHex(hex, 0, true); });
	}

	/// <summary>
	/// Highlights the entity's current footprint; ResetHighlight restores ownership-based colours.
	/// </summary>
	public void SetHighlight(HexEntity hexEntity){
		List<Hex> foundHexes = GetHexesByHexEntity(hexEntity);
		foundHexes.ForEach((Hex hex) => { RefreshHex(hex, GameColours.HEX_HIGHLIGHTED); });
	}

	public void ResetHighlight(HexEntity hexEntity){
		List<Hex> foundHexes = GetHexesByHexEntity(hexEntity);
		foundHexes.ForEach((Hex hex) => { RefreshHex(hex); });
	}
	//end_additional
}
