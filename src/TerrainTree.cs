using UnityEngine;

// A tree of the terrain dressing. Trees share one material, so each one gets its own shade by
// writing a colour between colourA and colourB into its meshes' vertex colours; this must happen
// before the trees are static batched (VillageTerrain.CreateTerrain, TerrainSection.Init).
public class TerrainTree : MonoBehaviour {
	public Color colourA = Color.white;
	public Color colourB = new Color(0.75f, 0.85f, 0.6f);

	public void DoTreeColours() {
		// Each tree takes exactly one Random.value, so seeding Random before a run of trees fixes
		// every shade.
		Color colour = Color.Lerp(colourA, colourB, Random.value);

		foreach(MeshFilter meshFilter in GetComponentsInChildren<MeshFilter>()) {
			// Reading .mesh gives this filter its own mesh copy, so the colours do not spread to
			// other users of the shared mesh.
			Mesh mesh = meshFilter.mesh;
			Color[] colours = new Color[mesh.vertexCount];
			for(int i = 0; i < colours.Length; i++) {
				colours[i] = colour;
			}
			mesh.colors = colours;
		}
	}
}
