using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The battle's ground: the sections of a defence (Prefabs/Forest/Terrain/Sections/<id>) laid end to
// end, their hex grids joined into one SuperHexGrid, the camera track along them, and the textures
// of the region and faction.
public class GameTerrain : MonoBehaviour
{
    private const string SECTION_PATH = "Prefabs/Forest/Terrain/Sections/";

    public Material treeMaterial;
    public Material mushroomMaterial;
    public Material rockMaterial;
    public Material plantMaterial;
    public Material waterMaterial;
    public Material rockFaceMaterial;

    public SuperHexGrid hexGrid { get; private set; }

    public List<TerrainSection> activeSections { get; private set; }

    // on the first section: where the hero comes in
    public TerrainStartInfo startInfo { get; private set; }

    // the camera scroll from the first section's start to the last section's end
    public float totalCamLength { get; private set; }

    private void Awake()
    {
        hexGrid = new SuperHexGrid();
        activeSections = new List<TerrainSection>();
    }

    /// <summary>
    /// Coroutine that rebuilds everything from scratch on each call. Each section gets the camera
    /// length of the sections before it. For example, camLengths 10 and 15 give starts of 0 and 10
    /// and a total of 25.
    /// </summary>
    public IEnumerator CreateTerrain(string regionId, FactionType faction, List<TerrainSectionDef> sections, HexGrid.ViewMode viewMode)
    {
        foreach (TerrainSection section in activeSections)
        {
            Destroy(section.gameObject);
        }
        activeSections = new List<TerrainSection>();
        hexGrid = new SuperHexGrid();
        startInfo = null;
        totalCamLength = 0f;

        // old sections go at the end of the frame; the new hex grids must not cast onto their floors
        yield return null;

        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;
        foreach (TerrainSectionDef def in sections)
        {
            GameObject prefab = Resources.Load(SECTION_PATH + def.id) as GameObject;
            if (prefab == null)
            {
                Debug.LogWarning("GameTerrain: no terrain section " + def.id);
                // A missing section is skipped and the next one starts where the last placed one
                // ended.
                continue;
            }

            GameObject go = Instantiate(prefab, TerrainSection.SnapToHexes(position), rotation) as GameObject;
            go.transform.parent = transform;

            TerrainSection section = go.GetComponent<TerrainSection>();
            section.Init(def, totalCamLength);
            activeSections.Add(section);

            totalCamLength += section.camLength;
            // Sections chain: the next one starts at this one's end and takes its rotation.
            position = section.endPosition;
            rotation = go.transform.rotation;
        }

        // Set after every section exists, because SetFloorMaterials only walks activeSections.
        SetEnvironmentMaterials(regionId, faction);
        SetFloorMaterials(regionId, faction);

        // Grids merge only once all sections are placed, and FinaliseHexes runs once over the
        // whole set.
        foreach (TerrainSection section in activeSections)
        {
            section.InitHexGrid(viewMode);
            hexGrid.AddHexes(section.hexGrid.GetHexes());
        }
        hexGrid.FinaliseHexes();

        // With no sections placed, startInfo stays null.
        if (activeSections.Count > 0)
        {
            startInfo = activeSections[0].GetComponentInChildren<TerrainStartInfo>();
        }
    }

    /// <summary>
    /// Only the per-section grids are toggled. The merged hexGrid has no show or hide of its own
    /// here.
    /// </summary>
    public void ToggleHexGrids(bool isVisible)
    {
        foreach (TerrainSection section in activeSections)
        {
            if (isVisible)
            {
                section.hexGrid.Show();
            }
            else
            {
                section.hexGrid.Hide();
            }
        }
    }

    // a corrupted region restored after its location is won
    public void SetToNormal(string regionId)
    {
        // Only trees, rocks, plants and water change here. The floor needs SetFloorToNormal.
        SetEnvironmentMaterials(regionId, FactionType.NORMAL);
    }

    public void SetFloorToNormal(string regionId)
    {
        SetFloorMaterials(regionId, FactionType.NORMAL);
    }

    // The point of the camera track at a scroll position: along each section from its start to the
    // next one's, over its camLength.
    public Vector3 GetTrackPosition(float scroll)
    {
        TerrainSection section = GetSectionAt(scroll);
        if (section == null)
        {
            return transform.position;
        }

        // Fraction of the way through this section. For example, start 10, camLength 15 and scroll
        // 16 give t = 0.4. A section with zero length maps to its start.
        float t = section.camLength > 0f ? Mathf.Clamp01((scroll - section.cumulativeLength) / section.camLength) : 0f;
        return Vector3.Lerp(section.transform.position, section.endPosition, t);
    }

    // The way the track runs at a scroll position.
    public Vector3 GetTrackDirection(float scroll)
    {
        TerrainSection section = GetSectionAt(scroll);
        if (section == null)
        {
            return transform.forward;
        }

        // Flattened so the direction stays horizontal. A section whose end equals its start falls
        // back to its own forward.
        Vector3 dir = section.endPosition - section.transform.position;
        dir.y = 0f;
        return dir.sqrMagnitude > 0f ? dir.normalized : section.transform.forward;
    }

    /// <summary>
    /// Returns the first section whose range ends past scroll. A negative scroll gives the first
    /// section and a scroll past the total gives the last. With no sections it returns null, and
    /// the callers fall back to this transform.
    /// </summary>
    private TerrainSection GetSectionAt(float scroll)
    {
        if (activeSections.Count == 0)
        {
            return null;
        }

        foreach (TerrainSection section in activeSections)
        {
            if (scroll < section.cumulativeLength + section.camLength)
            {
                return section;
            }
        }

        return activeSections[activeSections.Count - 1];
    }

    // trees, plants, rocks and water, as the village does (VillageTerrain.SetFactionMaterials)
    private void SetEnvironmentMaterials(string regionId, FactionType faction)
    {
        // For example, region "b" with CORRUPTED gives "_B_Corrupted", so "Tree_B_Corrupted". A
        // null, empty or "a" region adds no region part.
        string suffix = RegionSuffix(regionId) + FactionSuffix(faction);

        SetTexture(treeMaterial, "_MainTex", "Tree" + suffix);
        SetTexture(rockMaterial, "_MainTex", "Rocks" + suffix);
        SetTexture(mushroomMaterial, "_MainTex", "Mushroom" + suffix);
        SetTexture(plantMaterial, "_MainTex", "Plants" + suffix);
        SetTexture(waterMaterial, "_Sampler", "Water" + suffix);
        SetTexture(waterMaterial, "_seafoam", "Foam" + suffix);
        SetTexture(rockFaceMaterial, "_MainTex", "RockFace" + suffix);

        if (waterMaterial != null)
        {
            waterMaterial.SetColor("_OuterColour", faction == FactionType.CORRUPTED ? GameColours.WATER_OUTER_CORRUPTED : GameColours.WATER_OUTER_NORMAL);
            waterMaterial.SetColor("_FoamColour", faction == FactionType.CORRUPTED ? GameColours.WATER_FOAM_CORRUPTED : GameColours.WATER_FOAM_NORMAL);
        }
    }

    // the ground of every section: grass, mud and rocks
    private void SetFloorMaterials(string regionId, FactionType faction)
    {
        string suffix = RegionSuffix(regionId) + FactionSuffix(faction);

        Texture2D grass = Resources.Load("ForestFloorA" + suffix) as Texture2D;
        Texture2D mud = Resources.Load("ForestFloorB" + suffix) as Texture2D;
        Texture2D rocks = Resources.Load("ForestFloorC" + suffix) as Texture2D;

        foreach (TerrainSection section in activeSections)
        {
            if (section.floor == null)
            {
                continue;
            }

            Renderer floorRenderer = section.floor.GetComponent<Renderer>();
            if (floorRenderer == null || floorRenderer.sharedMaterial == null)
            {
                continue;
            }

            // sharedMaterial changes the material asset itself, so every renderer using it changes
            // too, including those outside these sections.
            floorRenderer.sharedMaterial.SetTexture("_Grass", grass);
            floorRenderer.sharedMaterial.SetTexture("_Mud", mud);
            floorRenderer.sharedMaterial.SetTexture("Rocks", rocks);
        }
    }

    private static void SetTexture(Material material, string property, string textureName)
    {
        if (material != null)
        {
            // A texture name that doesn't load sets the property to null.
            material.SetTexture(property, Resources.Load(textureName) as Texture2D);
        }
    }

    // region "a" is the forest the textures were first made for; other regions have their own
    private static string RegionSuffix(string regionId)
    {
        return string.IsNullOrEmpty(regionId) || regionId == "a" ? string.Empty : "_" + regionId.ToUpper();
    }

    private static string FactionSuffix(FactionType faction)
    {
        return faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty;
    }
}
