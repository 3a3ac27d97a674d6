using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HexVector : System.IComparable, IJSONEncodable, IJSONEntity {
		
	public int x;
	public int y;
	public int z;
	public HexVector parent;
	[HideInInspector]
	public bool isOpen;
	[HideInInspector]
	public bool isClosed;
	[HideInInspector]
	public float f;
	[HideInInspector]
	public float g;
	[HideInInspector]
	public float h;
	[HideInInspector]
	public int visibility = 1;
	[HideInInspector]
	public int walkable = 1;

	static private List<HexVector> _directions;

	public HexVector(int x = 0, int y = 0, int z = 0, int visibility = 1, int walkable = 1){
		this.x = x;
		this.y = y;
		this.z = z;
		this.visibility = visibility;
		this.walkable = walkable;
	}

	/// <summary>
	/// Each entry has x+y+z == 0, and the index order is what direction(i) and the ring walk in
	/// SuperHexGrid.FindNearestHex rely on.
	/// </summary>
	static HexVector () {
		//seems to make hex traversal go in order of North East, East, South East, South West, West, North West
		List<HexVector> list = new List<HexVector>();
		list.Add(new HexVector(1,-1,0,1,1));
		list.Add(new HexVector(1,0,-1,1,1));
		list.Add(new HexVector(0,1,-1,1,1));
		list.Add(new HexVector(-1,1,0,1,1));
		list.Add(new HexVector(-1,0,1,1,1));
		list.Add(new HexVector(0,-1,1,1,1));
		_directions = list;
	}

	/*Each of these vectors corresponds to a neighboring cell when added to an origin cell */
	static public HexVector direction(int i) {
		// Returns a copy so callers can't alter the shared table; i must be 0..5.
		return new HexVector(_directions[i].x, _directions[i].y, _directions[i].z, 1, 1);
	}

	public HexVector Clone () {
		// Only coordinates, visibility and walkable are copied; parent, f, g, h and the
		// open/closed flags start fresh.
		return new HexVector(x, y, z, 1, 1){
			visibility = this.visibility,
			walkable = this.walkable
		};
	}

	/*adds the hex vector to this hex vector*/
	public HexVector Add (HexVector other) {
		// The result takes visibility and walkable from this side, never from other.
		return new HexVector(x + other.x, y + other.y, z + other.z, this.visibility, this.walkable);
	}

	/* subtracts the hex vector against this hex vector.*/
	public HexVector Subtract (HexVector other) {
		return new HexVector(x - other.x, y - other.y, z - other.z, this.visibility, this.walkable);
	}

	/*rotates the vector - each value in the vector can only be rotated 60 degrees - multiples of sixty will result in an unchanged vector */
	public HexVector Rotate (float degrees) {
		HexVector output = Clone();
		// Turns in whole 60° steps: 59 gives no turn, 120 gives two, and negative values give
		// none.
		for (int i = Mathf.FloorToInt(degrees/60); i > 0; i--) {
			int x = output.x;
			int y = output.y;
			// One step maps (x,y,z) to (-z,-x,-y), e.g. (1,-1,0) becomes (0,-1,1); six steps
			// return the start.
			output.x = -1 * output.z;
			output.y = -1 * x;
			output.z = -1 * y; 
		}
		return output;
	}

	/*Multiplies all three components by a factor, effectively increasing its distance from origin*/
	public HexVector Scale (int f) {
		// visibility and walkable reset to 1 here.
		return new HexVector(f * this.x, f * this.y, f * this.z, 1, 1);
	}

	/*the distance from this hex vector to another. */
	static public int Distance (HexVector v1, HexVector v2) {
		// Valid only for cube coordinates where x+y+z == 0, e.g. (0,0,0) to (2,-1,-1) is (2+1+1)/2
		// = 2.
		return (Mathf.Abs(v1.x - v2.x) + Mathf.Abs(v1.y - v2.y) + Mathf.Abs(v1.z - v2.z)) / 2;
	}

	public override string ToString () {
		return "X:" + x + ", Y:" + y + ", Z:" + z;
	}

	/*cube rounding effectively converts floats to ints*/
	static public HexVector Round (Vector3 v) {
		float rx = Mathf.Round(v.x);
		float ry = Mathf.Round(v.y);
		float rz = Mathf.Round(v.z);
		
		float xDiff = Mathf.Abs(rx - v.x);
		float yDiff = Mathf.Abs(ry - v.y);
		float zDiff = Mathf.Abs(rz - v.z);
		// The component with the largest rounding error is rebuilt from the other two so x+y+z
		// stays 0, e.g. (0.4,0.4,-0.8) rounds to (0,1,-1).
		if (xDiff > yDiff && xDiff > zDiff) {
			rx = -ry-rz;
		} else if (yDiff > zDiff) {
			ry = -rx-rz;
		} else {
			rz = -rx-ry;
		}
		return new HexVector((int)rx, (int) ry, (int) rz, 1, 1); 
	}

	public virtual void PopulateFromJSON(JSONWrapper json){
		// numerics
		json.Get("x", ref this.x);
		json.Get("y", ref this.y);
		json.Get("z", ref this.z);
	}

	public virtual string ConvertToJSON(){
		JSONWrapper json = new JSONWrapper();
		json.Put("x", this.x);
		json.Put("y", this.y);
		json.Put("z", this.z);
		return json.ConvertToJSON();
	}

	//start_additional 
	//seems to make hex traversal go in order of North East, East, South East, South West, West, North West
	public List<HexVector> GetNeighbouringHexes(){
		List<HexVector> neighbours = new List<HexVector>();
		foreach(HexVector dir in _directions){
			neighbours.Add(this.Add(dir));
		}
		return neighbours;
	}

	public bool IsSameState (HexVector ANode) {    
        if (ANode == null) {
                return false;
        }

        HexVector rhs = (HexVector)ANode;
        
        return x == rhs.x && y == rhs.y && z == rhs.z; 
	}

	public void GetSuccessors(List<HexVector> ASuccessors) {        
		//right-handed coordinate system

		foreach(HexVector dir in _directions){
			HexVector nb = Add (dir);

			// Coordinate equality; with no parent set, nothing is skipped.
			if(nb == parent){ //skip this iteration after checking parent
				continue;				
			}

			// Cells off the grid or with accessible other than 1 are not successors.
			Hex hex = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(nb);
			if(hex != null){
				if(hex.accessible == 1){
					ASuccessors.Add(nb);
				}
			}
		}
	}

	public int CompareTo(object obj){
		//sorts in descending order
		HexVector o = (HexVector) obj;
	    return -f.CompareTo(o.f);
	}
	//end_additional

	//operator stuff
	public static HexVector operator +(HexVector a, HexVector b) {
		return new HexVector(a.x + b.x, a.y + b.y, a.z + b.z, a.visibility, a.walkable);
	}

	public static HexVector operator -(HexVector a, HexVector b) {
		return new HexVector(a.x - b.x, a.y - b.y, a.z - b.z, a.visibility, a.walkable);
	}

	/// <summary>
	/// Only coordinates are compared; visibility and walkable don't affect equality.
	/// </summary>
	public static bool operator ==(HexVector a, HexVector b) {
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(a, b)) {
			return true;
		}
		
		// If one is null, but not both, return false.
		if (((object)a == null) || ((object)b == null)) {
			return false;
		}

		// Return true if the fields match!:
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(HexVector a, HexVector b) {
		return !(a == b);
	}
}
