using UnityEngine;
using System.Collections.Generic;

// One piece of a battle's terrain (a prefab named after TerrainSectionDef.id). GameTerrain lays the
// sections end to end: the next section starts at this one's position less nextPosition (turned into
// world space), and the gameplay camera travels camLength scroll units over the section.
public class TerrainSection : MonoBehaviour
{
    // the width of the walkable band given to a section whose hex grid holds no hexes
    private const float DEFAULT_FLOOR_WIDTH = 16f;

    public HexGrid hexGrid;

    // the ground (layer Floor) the hex grid, the hero and the cameras cast onto; a direct child
    public MeshCollider floor;

    /// <summary>
    /// With this default and no rotation, endPosition is 20 units along local +z from the section's
    /// position.
    /// </summary>
    public Vector3 nextPosition = new Vector3(0f, 0f, -20f);
    public float camLength;

    public TerrainSectionDef def { get; private set; }

    // the camera scroll at this section's start: the camLengths of the sections before it
    public float cumulativeLength { get; private set; }

    public Vector3 endPosition
    {
        get { return transform.position - transform.TransformDirection(nextPosition); }
    }

    public void Init(TerrainSectionDef def, float cumulativeLength)
    {
        this.def = def;
        this.cumulativeLength = cumulativeLength;

        // A camLength of zero or less falls back to the distance to the next section, e.g. 20 for
        // the default nextPosition.
        if (camLength <= 0f)
        {
            camLength = nextPosition.magnitude;
        }

        if (floor != null)
        {
            floor.gameObject.layer = LayerMask.NameToLayer("Floor");
        }

        DoTreeColours();
    }

    // Trees are shaded from the section's seed, so a defence looks the same each time it loads.
    private void DoTreeColours()
    {
        TerrainTree[] trees = GetComponentsInChildren<TerrainTree>();
        // A seed of 0 means unseeded: trees take the current random state, so they differ between
        // loads.
        if (def.seed == 0)
        {
            foreach (TerrainTree tree in trees)
            {
                tree.DoTreeColours();
            }
            return;
        }

        // A value is drawn before reseeding and restored after, so later random draws do not
        // follow def.seed.
        int nextSeed = Random.Range(0, int.MaxValue);
        Random.seed = def.seed;
        foreach (TerrainTree tree in trees)
        {
            tree.DoTreeColours();
        }
        Random.seed = nextSeed;
    }

    // Builds the section's hexes in the battle's global hex coordinates. The grid draws in its own
    // x/y plane with z up, at the section's origin.
    public void InitHexGrid(HexGrid.ViewMode viewMode)
    {
        hexGrid.transform.localPosition = Vector3.zero;
        hexGrid.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);

        HexVector offset = HexGrid.GetHexVectorAtLocation(hexGrid.transform.TransformPoint(new Vector3(0f, HexRadius(), 0f)), Space.World);
        // The yaw is rounded to the nearest sixth of a turn, which is all a hex lattice allows,
        // e.g. 95° becomes 120°.
        float rotation = Mathf.Round(transform.localEulerAngles.y / 60f) * 60f;

        hexGrid.Init(viewMode, offset, rotation);

        if (hexGrid.GetHexes().Count == 0)
        {
            hexGrid.InitWithHexVectors(CreateFloorHexes());
            // Init runs again so the new hexes get the offset and rotation too.
            hexGrid.Init(viewMode, offset, rotation);
        }
    }

    // The hexes of a section that was given none: every hex whose centre lies on the band from this
    // section's start to the next one's, DEFAULT_FLOOR_WIDTH wide, visible and walkable.
    private List<HexVector> CreateFloorHexes()
    {
        List<HexVector> hexes = new List<HexVector>();

        Vector3 along = -nextPosition;
        along.y = 0f;
        float length = along.magnitude;
        // A nextPosition with no horizontal length gives a section with no floor hexes.
        if (length <= 0f)
        {
            return hexes;
        }
        along /= length;
        // across is along turned 90° in the x/z plane.
        Vector3 across = new Vector3(along.z, 0f, -along.x);

        // The square searched reaches past the band by a margin. For example, length 20, width 16
        // and radius 1 give range 37.
        int range = Mathf.CeilToInt((length + DEFAULT_FLOOR_WIDTH) / HexRadius()) + 1;
        for (int x = -range; x <= range; x++)
        {
            for (int z = -range; z <= range; z++)
            {
                // Cube coordinates, where x + y + z is always 0.
                HexVector hex = new HexVector(x, -x - z, z, 1, 1);

                // the hex's centre in the section's space
                Vector2 loc = HexGrid.GetLocationOfHexVector(hex);
                // The grid's x is mirrored and its y becomes z, shifted back one radius, the same
                // mapping SnapToHexes uses.
                Vector3 centre = new Vector3(-loc.x, 0f, loc.y - HexRadius());

                float a = Vector3.Dot(centre, along);
                float c = Vector3.Dot(centre, across);
                // The band is half-open along its length, so a hex on the boundary goes to the
                // next section, not both.
                if (a >= 0f && a < length && Mathf.Abs(c) <= DEFAULT_FLOOR_WIDTH / 2f)
                {
                    hexes.Add(hex);
                }
            }
        }

        return hexes;
    }

    // HexGrid's hex radius (centre to corner): hex (0,0,1) lies 1.5 radii from hex (0,0,0).
    internal static float HexRadius()
    {
        // For example, if hex (0,0,1) lies at y = 3, the radius is 2.
        return HexGrid.GetLocationOfHexVector(new HexVector(0, 0, 1, 1, 1)).y / 1.5f;
    }

    // The point nearest p where a section can start with its hexes on the battle's hex lattice
    // (the grid's hex (0,0,0) is centred one radius behind the grid's origin).
    internal static Vector3 SnapToHexes(Vector3 p)
    {
        HexVector hex = HexGrid.GetHexVectorAtLocation(p + new Vector3(0f, 0f, -HexRadius()), Space.World);
        Vector2 loc = HexGrid.GetLocationOfHexVector(hex);
        return new Vector3(-loc.x, p.y, loc.y);
    }
}
