using UnityEngine;

//one cell of a HexGrid, as the grid builds it (see HexGrid.CreateHex)
public class Hex {

	public HexGrid grid;				//the section grid that drew it
	public HexVector pos;				//global cube coordinates; pos.visibility / pos.walkable as set in the editor
	public int positionFlag;			//1: walkable ground, 2: unwalkable ground - matched against HexEntity.GetPositionFlags()
	public int vertIndex;				//its six verts in the grid's mesh, -1 when not drawn
	public Vector3 loc;					//centre in the grid's local space
	public Vector3 globalLoc;			//centre in world space

	//uid of the HexEntity standing on it, 0 when free
	public int ownership {
		get; private set;
	}

	//1 when a character can walk through it: walkable ground that nothing stands on
	public int accessible {
		get; private set;
	}

	public void UpdateOwnership(int ownership){
		this.ownership = ownership;
		// Recomputed only here, so a later change to pos.walkable leaves accessible unchanged
		// until the next UpdateOwnership call. A null pos always counts as inaccessible.
		accessible = (ownership == 0 && pos != null && pos.walkable == 1) ? 1 : 0;
	}

	public override string ToString () {
		return "Hex[" + pos + ", owner:" + ownership + "]";
	}
}
