/*
 * Sets up the village terrain. In Awake it creates the SuperHexGrid that other components read
 * through hexGrid, applies the normal faction textures, and fills the grid from mainHexGrid.
 * CreateTerrain is a coroutine to be started separately. It colours the trees, marks the direct
 * children of environmentObjects as static, and combines them with the main terrain by static
 * batching under this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VillageTerrain : MonoBehaviour {
	public Renderer[] 	terrains;
	
	public Material 	treeMaterial;
	public Material 	mushroomMaterial;
	public Material 	rockMaterial;
	public Material 	plantMaterial;
	public Material 	waterMaterial;
	public Material 	rockFaceMaterial;
	
	public GameObject 	environmentObjects;
	
	public GameObject 	mainTerrain;

    public HexGrid mainHexGrid;

    /// <summary>
    /// Set only in Awake, so readers must not use it before this object has woken.
    /// </summary>
    public SuperHexGrid hexGrid {
        get; private set;
    }

	void Awake() {
        hexGrid = new SuperHexGrid();
		SetFactionMaterials(FactionType.NORMAL);
		mainHexGrid.Init();
		// The hexes are copied only after mainHexGrid.Init, and FinaliseHexes runs once all of
		// them are added.
		hexGrid.AddHexes(mainHexGrid.GetHexes());
		hexGrid.FinaliseHexes();
	}
	
private void SetFactionMaterials(FactionType factionType) {
		// For the corrupted faction each resource name gets a "_Corrupted" suffix, so "Tree"
		// becomes "Tree_Corrupted". The as cast gives null if the resource is missing or is not a
		// Texture2D. The assigned materials are changed directly, so every renderer that uses them
		// changes too.
		treeMaterial.SetTexture("_MainTex", Resources.Load("Tree" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		
		rockMaterial.SetTexture("_MainTex", Resources.Load("Rocks" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);

		mushroomMaterial.SetTexture("_MainTex", Resources.Load("Mushroom" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		
		plantMaterial.SetTexture("_MainTex", Resources.Load("Plants" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		
		waterMaterial.SetTexture("_Sampler", Resources.Load("Water" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		waterMaterial.SetTexture("_seafoam", Resources.Load("Foam"
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		waterMaterial.SetColor("_OuterColour", factionType == FactionType.CORRUPTED ? GameColours.WATER_OUTER_CORRUPTED : GameColours.WATER_OUTER_NORMAL);
		waterMaterial.SetColor("_FoamColour", factionType == FactionType.CORRUPTED ? GameColours.WATER_FOAM_CORRUPTED : GameColours.WATER_FOAM_NORMAL);
		
		rockFaceMaterial.SetTexture("_MainTex", Resources.Load("RockFace" 
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);

		Texture2D grass = Resources.Load("ForestFloorA"
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D;
		Texture2D mud = Resources.Load("ForestFloorB"
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D;
		Texture2D rocks = Resources.Load("ForestFloorC"
			+ (factionType == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D;
		foreach(Renderer t in terrains) {
			// sharedMaterial changes the material that all these terrains share, without making a
			// copy for each renderer.
			t.sharedMaterial.SetTexture("_Grass", grass);
			t.sharedMaterial.SetTexture("_Mud", mud);
			t.sharedMaterial.SetTexture("Rocks", rocks);
		}
	}
	
	public IEnumerator CreateTerrain() {
		yield return new WaitForSeconds(0.5f);
		
		List<GameObject> staticObjs = new List<GameObject>();
		// Objects on Ignore Raycast are skipped by raycasts that use the default mask. The
		// editor's casts use explicit Floor and Placeable masks.
		int staticLayer = LayerMask.NameToLayer("Ignore Raycast");
		
		if(environmentObjects != null) {
			// Trees must be coloured before static batching.
			TerrainTree[] trees = environmentObjects.GetComponentsInChildren<TerrainTree>();
			foreach (TerrainTree tree in trees)
			{
				tree.DoTreeColours();
			}
			
			// Covers direct children only. mainTerrain is added to the batch below without a
			// change to its static flag or layer.
			foreach(Transform child in environmentObjects.transform) {
				child.gameObject.isStatic = true;
				child.gameObject.layer = staticLayer;
				staticObjs.Add(child.gameObject);
			}
			
			staticObjs.Add(mainTerrain.gameObject);
			
			yield return new WaitForSeconds(1f);
			// Combines the collected objects under this object as the static batching root, after
			// a further 1 second wait.
			StaticBatchingUtility.Combine(staticObjs.ToArray(), this.gameObject);
		}
	}
}
