using UnityEngine;

[System.Serializable]
public class HexPos {
		
	public int x;
	public int y;

	/// <summary>
	/// Defaults give (0,0), which IsEmpty does not treat as empty; only (-1,-1) counts as empty.
	/// </summary>
	public HexPos (int x = 0, int y = 0) {
		this.x = x;
		this.y = y;
	}

	public bool IsEmpty(){
		return x == -1 && y == -1;
	}

	public void Rotate(int rotation){
		//below lets us do a z rotation
		int q = y;
		int r = x;
		int o;

		// o is 1 on even rows and 0 on odd rows; for negative odd y, y % 2 is -1, so o is still 0.
		if(y % 2 == 0){
			o = 1;
		} else {
			o = 0;
		}

		// The division is integer division and truncates before the float cast, e.g. x=0, y=3
		// gives o=0 and xDiff=1.
		int xDiff = Mathf.RoundToInt((float)((q - (r + o)) / 2));
		Debug.Log ("---x:" + x + ", y:" + y+", xD:"+xDiff);

		x += xDiff;
	}

	public HexPos Clone(){
		return new HexPos (x, y);
	}

	public override string ToString () {
		return "X:" + x + ", Y:" + y;
	}

	//operator stuff
	public static HexPos operator +(HexPos a, HexPos b) {
		return new HexPos(a.x + b.x, a.y + b.y);
	}

	public static HexPos operator -(HexPos a, HexPos b) {
		return new HexPos(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(HexPos a, HexPos b) {
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(a, b)) {
			return true;
		}
		
		// If one is null, but not both, return false.
		if (((object)a == null) || ((object)b == null)) {
			return false;
		}
		
		// Return true if the fields match:
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(HexPos a, HexPos b) {
		return !(a == b);
	}
}
