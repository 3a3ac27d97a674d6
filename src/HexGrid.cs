/*
 * Builds and maintains one hexagonal tile mesh from the serialized list of cube coordinates,
 * draping each hexagon over the "Floor" physics layer with downward raycasts. hexCoordList is the
 * stored source: each DrawAllHexes call discards the Hex objects and mesh buffers and rebuilds
 * both from it, so adds and removes edit the list and then redraw. Each drawn hexagon owns a block
 * of six consecutive vertices, and its Hex keeps that block in vertIndex so colours can be patched
 * without a rebuild. Static helpers convert between 2D positions and cube coordinates using the
 * shared radius.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class HexGrid : MonoBehaviour {

	/// <summary>
	/// UpdateHexFromInput acts only on ADD and REMOVE; any other mode leaves the grid as it is.
	/// </summary>
	public enum UpdateMode {
		ADD,
		REMOVE,
		UPDATE
	}

	/// <summary>
	/// HEIGHT and ACCESS share the values of EDITOR and INGAME, so every test against EDITOR or
	/// INGAME also matches them. UNITY draws every hex, EDITOR draws only hexes with visibility 1,
	/// and INGAME builds Hex objects without assigning a mesh.
	/// </summary>
	public enum ViewMode { 
		UNITY,
		EDITOR,
		INGAME,
		HEIGHT = EDITOR,
		ACCESS = INGAME
	}

	private ViewMode viewMode;
	
	/// <summary>
	/// Rebuilt in hexCoordList order on every draw, with a Hex for each coordinate whether or not
	/// it was drawn.
	/// </summary>
	private List<Hex> hexes = new List<Hex>();
	/// <summary>
	/// Coordinates with their visibility and walkable flags; the only grid state that survives a
	/// redraw.
	/// </summary>
	[SerializeField]
	private List<HexVector> hexCoordList = new List<HexVector>();
	
	public bool isFloor = true;

	/// <summary>
	/// Filled by CreateHex; meshCols is kept after drawing so UpdateHexColour can rewrite colours
	/// in place.
	/// </summary>
	private List<Vector3> meshVerts = new List<Vector3>();
	private List<Vector3> meshNormals = new List<Vector3>();
	private List<Vector2> meshUVs = new List<Vector2>();
	private List<Color32> meshCols = new List<Color32>();
	private List<int> meshTris = new List<int>();

	private static float radius;
	private static float radiusStr;
	private Vector3 rootHexCentre = Vector3.zero;

	/// <summary>
	/// radiusStr is the hexagon's apothem: 1.3345 × cos 30° ≈ 1.1557.
	/// </summary>
	static HexGrid(){
		HexGrid.radius = 1.3345f;
		float rotRad = (30 * Mathf.PI / 180);
		HexGrid.radiusStr = (Mathf.Cos(rotRad) * HexGrid.radius);
	}

	/// <summary>
	/// Marks every stored coordinate walkable and hidden; the mesh stays as it is until the next
	/// redraw.
	/// </summary>
	[ContextMenu("Recover Hexes")]
	private void RecoverHexes () {
		hexCoordList.ForEach(delegate( HexVector obj ){
				obj.walkable = 1;
				obj.visibility = 0;
			});
	}

	/// <summary>
	/// UNITY mode draws hidden hexes as well, so every stored coordinate becomes visible for
	/// editing.
	/// </summary>
	[ContextMenu("Refresh Hexes")]
	private void InitEditorMode(){
		Init (ViewMode.UNITY, new HexVector(0,0,0,1,1), 0f);
	}

	public void Init(){
		Init (ViewMode.EDITOR, new HexVector(0,0,0,1,1), 0f);
	}
	
	public void Init(ViewMode viewMode, HexVector gridOffset, float gridRotation){
		this.viewMode = viewMode;
		rootHexCentre = new Vector3(0,radius,0);

		DrawAllHexes(gridOffset, gridRotation);
	}

	/// <summary>
	/// Copies the list itself, so later adds and removes here leave the caller's list alone.
	/// </summary>
	public void InitWithHexVectors(List<HexVector> hexList){
		hexCoordList = new List<HexVector>(hexList);
		Init (ViewMode.EDITOR, new HexVector(0,0,0,1,1), 0f);
	}

	public void Show(){
		gameObject.GetComponent<MeshRenderer>().enabled = true;
	}

	public void Hide(){
		gameObject.GetComponent<MeshRenderer>().enabled = false;
	}

	//converts flat 2d coords to 3d cube hex coords
	public static HexVector GetHexVectorAtLocation(Vector3 loc, Space space = Space.World){
		// World positions lie on the x/z plane, so -z becomes the 2D y; Self input is already in
		// the mesh's x/y plane.
		if(space == Space.World){
			loc.y = -loc.z;
		}
		// Removes the one-radius shift hex centres carry in the mesh, then inverts
		// GetLocationOfHexVector on negated coordinates to get fractional axial q and r, whose
		// cube form (q, -q-r, r) is rounded to the nearest cell. Example: a Self point at (0,
		// radius) gives q = r = 0, so cell (0,0,0).
		loc.y -= radius;
		float q = (((1.0f/3.0f) * Mathf.Sqrt(3)) * -loc.x - ((1.0f/3.0f) * -loc.y))/radius;
		float r = (((2.0f/3.0f) * -loc.y)/radius);
		return HexVector.Round(new Vector3(q,-q-r,r));
	}

	//converts hex vector to 2d locations
	public static Vector2 GetLocationOfHexVector(HexVector hexPos){
		// Example: cell (1,-1,0) gives a first component of 1.3345 × √3 × 1 ≈ 2.311 and a second
		// of 0; y is not read because x + y + z = 0.
		float y = radius * Mathf.Sqrt(3) * (hexPos.x + (hexPos.z/2.0f));
		float x = radius * (3.0f/2.0f) * hexPos.z;

		return new Vector2(y, x);
	}

	/// <summary>
	/// Linear search on coordinates only, ignoring visibility and walkable; null when no hex
	/// matches.
	/// </summary>
	public Hex GetHexAtHexVector(HexVector pos){
		return hexes.Find(delegate(Hex obj) {
			return obj.pos.x == pos.x && obj.pos.y == pos.y && obj.pos.z == pos.z;
		});
	}

	public HexVector GetHexCoordinates(HexVector pos){
		//this is kind of hacky but it essentially ensures that the visibility and walkable fields
		//are populated with values that reflect how the hex currently appears and is accessible in the game world
	   	return hexCoordList.Find(delegate(HexVector obj) {
			return obj.x == pos.x && obj.y == pos.y && obj.z == pos.z;
		});
	}

	public void UpdateHexFromInput(Vector3 loc, UpdateMode mode, bool isVisible, bool isWalkable){
		// The flags set on pos travel into hexCoordList when a new hex is added.
		HexVector pos = HexGrid.GetHexVectorAtLocation(loc, Space.Self);
		//grab hex at 2d location
		pos.visibility = isVisible ? 1 : 0;
		pos.walkable = isWalkable ? 1 : 0;

		Hex hex = GetHexAtHexVector(pos);
		if(mode == UpdateMode.ADD){
			if(hex == null){ //hex is null - add a new one
				AddHex(pos);
			} else {
				HexVector coords = GetHexCoordinates(pos); //there should only be null or one found
				coords.visibility = isVisible ? 1 : 0;
				coords.walkable = isWalkable ? 1 : 0;
				// vertIndex is -1 for hexes left out of the mesh, such as hidden hexes in EDITOR
				// mode, so they need a full redraw to appear; drawn hexes are recoloured in place.
				if(hex.vertIndex < 0){
					DrawAllHexes(new HexVector(0,0,0,1,1), 0f);
				} else {
					UpdateHexColour(hex, GetHexColour(coords));
				}
			}
		} else if(hex != null && mode == UpdateMode.REMOVE){
			RemoveHex(hex);
		}
	}

	/// <summary>
	/// visibility 2 always shows as empty, 1 picks by walkable, and any other value uses the
	/// invisible colours.
	/// </summary>
	private Color32 GetHexColour(HexVector pos){
		if(pos.visibility == 2){
			return GameColours.HEX_EMPTY;
		} else if(pos.visibility == 1){
			return pos.walkable == 1 ? GameColours.HEX_EMPTY : GameColours.HEX_EMPTY_UNWALKABLE;
		} else {
			return pos.walkable == 1 ? GameColours.HEX_INVISIBLE_WALKABLE : GameColours.HEX_INVISIBLE;
		}
	}

	/// <summary>
	/// vertId counts only hexes that produced geometry, keeping each drawn hex's block at vertId ×
	/// 6 in the buffers.
	/// </summary>
	private void DrawAllHexes(HexVector gridOffset, float gridRotation) {
		Mesh mesh = new Mesh();
		hexes.Clear ();

		//lets generate the mesh
		meshVerts = new List<Vector3> ();
		meshNormals = new List<Vector3> ();
		meshUVs = new List<Vector2>();
		meshCols = new List<Color32>();
		meshTris = new List<int>();
		
		int hexCount = hexCoordList.Count;
		
		int vertId = 0;
		for(int i = 0; i < hexCount; i++){
			hexes.Add(CreateHex(ref vertId, hexCoordList[i], gridOffset, gridRotation));
		}

		mesh.vertices = meshVerts.ToArray ();
		mesh.normals = meshNormals.ToArray ();
		mesh.uv = meshUVs.ToArray ();
		mesh.colors32 = meshCols.ToArray ();
		mesh.triangles = meshTris.ToArray ();
		// In INGAME the buffers and Hex objects are built, but the MeshFilter keeps the mesh it
		// already had.
		if(viewMode == ViewMode.EDITOR || viewMode == ViewMode.UNITY){
			GetComponent<MeshFilter>().sharedMesh = mesh;
		}

		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Builds one hexagon: six vertices around the cell centre, each lifted to the floor height
	/// under it, plus a four-triangle fan from vertex 0; the cell is then wrapped in a Hex whose
	/// pos is the rotated, offset coordinate.
	/// </summary>
	private Hex CreateHex(ref int vertId, HexVector hexPos, HexVector offset, float gridRotation){
		//start generating a flat hexagon with a raycast under each vert to determine its z position
		int startTheta = -60;
		int[] tris = new int[]{
			0,1,2,
			0,2,3,
			0,3,4,
			0,4,5
		};

		Vector2[] uvList = new Vector2[]{
			new Vector2(1f, 0.5f),
			new Vector2(0.745f, 0.012f),
			new Vector2(0.253f, 0.012f),
			new Vector2(0.012f, 0.5f),
			new Vector2(0.253f, 1f),
			new Vector2(0.745f, 1f)
		};

		Vector2 hexCentre = -GetLocationOfHexVector(hexPos);
		Vector3 firstVert = new Vector3(hexCentre.x, hexCentre.y, 20);

		int lastVertId = -1;
		RaycastHit firstHit = new RaycastHit();
		// The ray under the centre starts at local height 20 and reaches 500 units down on the
		// Floor layer; its hit is the fallback height for vertices whose own ray misses.
		if(isFloor){
			Physics.Raycast(new Ray(transform.TransformPoint(firstVert), Vector3.down), out firstHit, 500, 1 << LayerMask.NameToLayer("Floor"));
		}
		for(int i = 0; i < 6; i++){
			// Angles run -60, -120, … -360 degrees, and the extra radius on y shifts every hexagon
			// up by one radius.
			Vector3 vertPos = new Vector3(
				hexCentre.x + Mathf.Sin(startTheta * Mathf.PI / 180) * radius + ((hexCentre.y%2) * radiusStr),
				hexCentre.y + Mathf.Cos(startTheta * Mathf.PI / 180) * radius + radius,
				0f
			);

			if(!isFloor){
				vertPos.x += radius/2;
			}

			vertPos.z = 20;
			RaycastHit hit;
			Ray vertRay = new Ray(transform.TransformPoint(vertPos), Vector3.down);
			//check floors first
			if(isFloor){
				if(Physics.Raycast(vertRay, out hit, 500, 1 << LayerMask.NameToLayer("Floor"))){
					// The 0.1 lift keeps the tile just above the floor; subtracting the object's
					// height turns the world hit into local depth.
					vertPos.z = hit.point.y + 0.1f;
				} else {
					if(offset.y == -21){
						RaycastHit testHit;
						Physics.Raycast(vertRay, out testHit, 500);
						vertPos.z = firstHit.point.y + 0.1f;
					} else  {
						vertPos.z = firstHit.point.y + 0.1f;
					}
				}
				vertPos.z -=  gameObject.transform.position.y;
			} else {
				vertPos.z = 0;
			}

			// The last vertex (-360°) sits two radii above the centre, so subtracting one radius
			// gives a point one radius above the centre, at surface height, which becomes the Hex
			// location.
			if(i == 5){
				firstVert = new Vector3(vertPos.x, vertPos.y-radius, vertPos.z);
			}

			bool isUnity = this.viewMode == ViewMode.UNITY;
			bool displayInEditor = this.viewMode == ViewMode.EDITOR && hexPos.visibility == 1;
			// Only drawn hexes add vertices, and the triangle step below uses the same test so
			// triangles and vertices stay in step.
			if(isUnity || displayInEditor){
				meshVerts.Add(vertPos);
				meshNormals.Add(Vector3.up);
				meshCols.Add(GetHexColour(hexPos));
				meshUVs.Add(uvList[i]);
			}

			startTheta += -60;
		}

		if(viewMode == ViewMode.UNITY || (viewMode == ViewMode.EDITOR && hexPos.visibility == 1)){
			// Indices are offset by the hex's block: for vertId 2 the fan starts at vertex 12.
			for(int i = 0; i < 12; i++){
				meshTris.Add(vertId * 6 + tris[i]);
			}

			lastVertId = vertId;
			vertId++;
		}
		
		// The mesh uses the unrotated coordinate; only the stored Hex position gets the rotation
		// and offset.
		hexPos = hexPos.Rotate(gridRotation);
		hexPos += offset;

		if(hexPos.x == 40 && hexPos.y == -21 && hexPos.z == -19){
			Debug.Log("CENTRE:" + firstVert+", offset:"+offset);
		}

		int ownership = 0;
		// positionFlag is 1 for walkable cells and 2 otherwise, and entity moves match it as a
		// bitmask; ownership 0 means unclaimed.
		Hex hex = new Hex(){
			grid = this,
			pos = hexPos,
			positionFlag = hexPos.walkable == 1 ? 1 : 2,
			vertIndex = lastVertId,
			loc = firstVert,
			globalLoc = transform.TransformPoint(firstVert),
		};
		hex.UpdateOwnership(ownership);
		return hex;
	}

	/// <summary>
	/// Turns the point around rootHexCentre by gridRotation degrees in the plane and maps the
	/// result back to a cell through the world-space lookup.
	/// </summary>
	private HexVector RotateHexVector(Vector3 centre, float gridRotation, bool isDebug){
		//http://stackoverflow.com/questions/5401276/hex-grid-transforms-rotate-by-60-deg

		//first grab the x & y components
		float xDiff = rootHexCentre.x - centre.x;
		float yDiff = rootHexCentre.y - centre.y;

		//calculate distance and angle
		float dist = Mathf.Sqrt(xDiff * xDiff + yDiff * yDiff);
		float avgAngle = Mathf.Atan2 (xDiff, yDiff) - (gridRotation * Mathf.PI/180); //ignore z for the time being

		float newXDiff = -Mathf.Sin(avgAngle) * dist;
		float newYDiff = Mathf.Cos(avgAngle) * dist;

		Vector3 rotatedLoc = new Vector3(
			rootHexCentre.x + newXDiff,
			5.0f,
			-rootHexCentre.y + newYDiff
		);

		HexVector rotatedHexVec = GetHexVectorAtLocation(rotatedLoc, Space.World);

		return rotatedHexVec;
	}

	/// <summary>
	/// Appends the coordinate and redraws the whole grid, which rebuilds hexes and gives the new
	/// cell its own vertex block.
	/// </summary>
	public void AddHex(HexVector pos){
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;

		int vertId = hexCoordList.Count;
		hexes.Add(CreateHex(ref vertId, pos, new HexVector(0,0,0,1,1), 0f));

		hexCoordList.Add (pos);
		DrawAllHexes(new HexVector(0,0,0,1,1), 0f);
	}

	/// <summary>
	/// Needs vertIndex &gt;= 0; writes all six colours of the block and uploads the whole colour
	/// array again.
	/// </summary>
	public void UpdateHexColour(Hex hex, Color32 col){
		if(viewMode == ViewMode.INGAME){
			return;
		}

		for(int i = 0; i < 6; i++){
			meshCols[hex.vertIndex * 6 + i] = col;
		}
		GetComponent<MeshFilter>().sharedMesh.colors32 = meshCols.ToArray();
	}

	private void RemoveHex(Hex hex){
		//will cause re-drawing, it's easier this way than modifying any vertice/triangle indices anyway
		hexCoordList.Remove(hexCoordList.Find(delegate (HexVector hexPos) {
			return hex.pos == hexPos;
		}));

		DrawAllHexes(new HexVector(0,0,0,1,1), 0f);
	}

	public bool ContainsHex(Hex hex){
		return hexes.Contains(hex);
	}

	public List<Hex> GetHexes(){
		return hexes;
	}

	/// <summary>
	/// The int overload of Random.Range excludes the upper bound; with no hexes, index 0 is out of
	/// range and the indexer throws.
	/// </summary>
	public Hex GetRandomHex(){
		return hexes[UnityEngine.Random.Range(0, hexes.Count)];
	}

	//start_additional

	public void Clear(){
		hexCoordList.Clear();
		hexes.Clear();
		DrawAllHexes(new HexVector(0,0,0,1,1), 0f);
	}


	//end_additional

}
