/*
 * Fits a GeekSprite's mesh to a world width and height. Stretch mode sets the sprite to one tile
 * and scales its vertices. The tiled modes take tile counts from the original quad size times the
 * sprite's scale, regenerate the mesh, and then either stretch it or pull in the last column or
 * row with matching UVs. The public Rescale clamps the sizes. It runs on Start, in edit mode too,
 * and other components call it after changing worldSizeX. Each rescale ends by recalculating
 * bounds and raising the sprite's regeneration event.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(GeekSprite))]
[ExecuteInEditMode]
public class GeekSpriteWorldSizing : MonoBehaviour
{
	public enum ScaleMode { Stretch, TileAndCropX, TileAndStretch, TileAndCropY, }
	public ScaleMode mode = ScaleMode.Stretch;
	/// <summary>
	/// When stretching, zero keeps the mesh's own size on that axis; Rescale raises negative values
	/// to zero.
	/// </summary>
	public float worldSizeX;
	public float worldSizeY;

	/// <summary>
	/// Looked up on every access; RequireComponent keeps the component present.
	/// </summary>
	public GeekSprite sprite { get { return GetComponent<GeekSprite>(); } }

	void Start()
	{
		Rescale ();
	}

	void ApplyStretch(Mesh mesh)
	{
		QuadData quad = new QuadData(mesh);

		// With meshWidth 2 and worldSizeX 5, scaleX is 2.5; vertices are scaled about the mesh's
		// local origin.
		float scaleX = Mathf.Approximately (worldSizeX, 0f) ? 1f : worldSizeX / quad.meshWidth;
		float scaleY = Mathf.Approximately(worldSizeY, 0f) ? 1f : worldSizeY / quad.meshHeight;

		var verts = mesh.vertices;
		for (int i = 0; i < verts.Length; i++)
			verts[i] = new Vector3(verts[i].x * scaleX, verts[i].y * scaleY, verts[i].z);

		mesh.vertices = verts;
	}

	void ApplyCropX(Mesh mesh)
	{
		QuadData quad = new QuadData(mesh);

		// Negative when the tiled mesh is wider than the target: width 6 and target 5 give -1.
		float shiftX = -(quad.meshWidth - worldSizeX);

		int arrayTopLeft = 0, arrayBottomRight = 0;
		int arrayTopLeftOriginal = 0, arrayBottomRightOriginal = 0;

		var verts = mesh.vertices;
		var uvs = mesh.uv;

		// First pass finds vertices on the right edge (greatest x), one favouring smaller y and
		// one larger y; ties go to the later index.
		for (int i = 0; i < verts.Length; i++)
		{
			if (verts[i].x >= verts[arrayTopLeft].x && verts[i].y <= verts[arrayTopLeft].y)
				arrayTopLeft = i;
			if (verts[i].x >= verts[arrayBottomRight].x && verts[i].y >= verts[arrayBottomRight].y)
				arrayBottomRight = i;
		}
		// Second pass finds the same kind of vertices among those left of the right edge, one
		// column in.
		for (int i = 0; i < verts.Length; i++)
		{
			if (verts[i].x >= verts[arrayTopLeftOriginal].x && verts[i].y <= verts[arrayTopLeftOriginal].y && verts[i].x < verts[arrayTopLeft].x)
				arrayTopLeftOriginal = i;
			if (verts[i].x >= verts[arrayBottomRightOriginal].x && verts[i].y >= verts[arrayBottomRightOriginal].y && verts[i].x < verts[arrayBottomRight].x)
				arrayBottomRightOriginal = i;
		}

		float uvDelta = uvs[arrayTopLeft].x - uvs[arrayTopLeftOriginal].x;
		// Fraction of the last tile left visible: a tile width of 2 (original width 1 at scale 2)
		// and a shift of -1 give 0.5, so the right-edge u lands halfway across the tile and the
		// texture is cut rather than squeezed.
		float uvScale = 1f - -shiftX / (sprite.originalQuadData.meshWidth * sprite.config.scale);

		// Only the two right-edge vertices found above move, by shiftX.
		verts[arrayTopLeft] = new Vector3(verts[arrayTopLeft].x + shiftX, verts[arrayTopLeft].y, verts[arrayTopLeft].z);
		verts[arrayBottomRight] = new Vector3(verts[arrayBottomRight].x + shiftX, verts[arrayBottomRight].y, verts[arrayBottomRight].z);

		uvs[arrayTopLeft] = new Vector2(uvs[arrayTopLeftOriginal].x + uvDelta * uvScale, uvs[arrayTopLeft].y);
		uvs[arrayBottomRight] = new Vector2(uvs[arrayBottomRightOriginal].x + uvDelta * uvScale, uvs[arrayBottomRight].y);

		mesh.vertices = verts;
		mesh.uv = uvs;
	}

	void ApplyCropY(Mesh mesh)
	{
		QuadData quad = new QuadData(mesh);

		// Negative when the tiled mesh is taller than the target height.
		float shiftY = -(quad.meshHeight - worldSizeY);

		int arrayTopLeft = 0, arrayBottomRight = 0;
		int arrayTopLeftOriginal = 0, arrayBottomRightOriginal = 0;

		var verts = mesh.vertices;
		var uvs = mesh.uv;

		for (int i = 0; i < verts.Length; i++)
		{
			if (verts[i].x >= verts[arrayTopLeft].x && verts[i].y <= verts[arrayTopLeft].y)
				arrayTopLeft = i;
			if (verts[i].x >= verts[arrayBottomRight].x && verts[i].y >= verts[arrayBottomRight].y)
				arrayBottomRight = i;
		}
		for (int i = 0; i < verts.Length; i++)
		{
			if (verts[i].x >= verts[arrayTopLeftOriginal].x && verts[i].y <= verts[arrayTopLeftOriginal].y && verts[i].x < verts[arrayTopLeft].x)
				arrayTopLeftOriginal = i;
			if (verts[i].x >= verts[arrayBottomRightOriginal].x && verts[i].y >= verts[arrayBottomRightOriginal].y && verts[i].x < verts[arrayBottomRight].x)
				arrayBottomRightOriginal = i;
		}

		// Vertices are chosen by the same x rules as in ApplyCropX; the chosen bottom-right pair
		// moves by shiftY and takes its v from the top-left pair's v minus uvDelta times uvScale.
		float uvDelta = uvs[arrayTopLeftOriginal].y - uvs[arrayBottomRightOriginal].y;
		float uvScale = 1f - shiftY / (sprite.originalQuadData.meshHeight * sprite.config.scale);

		verts[arrayBottomRight] = new Vector3(verts[arrayBottomRight].x, verts[arrayBottomRight].y + shiftY, verts[arrayBottomRight].z);
		verts[arrayBottomRightOriginal] = new Vector3(verts[arrayBottomRightOriginal].x, verts[arrayBottomRightOriginal].y + shiftY, verts[arrayBottomRightOriginal].z);

		uvs[arrayBottomRightOriginal] = new Vector2(uvs[arrayBottomRightOriginal].x, uvs[arrayTopLeftOriginal].y - uvDelta * uvScale);
		uvs[arrayBottomRight] = new Vector2(uvs[arrayBottomRight].x, uvs[arrayTopLeft].y - uvDelta * uvScale);

		mesh.vertices = verts;
		mesh.uv = uvs;
	}

	protected void Rescale(Mesh mesh)
	{
		if (mode == ScaleMode.Stretch)
		{
			if (sprite.config.tilesX != 1 || sprite.config.tilesY != 1)
			{
				sprite.config.tilesX = sprite.config.tilesY = 1;
				// The mesh is regenerated only when the tile counts change.
				sprite.RegenerateMesh();
			}
			ApplyStretch(mesh);
		}
		else
		{
			// compute tiles
			float s1 = worldSizeX / (sprite.originalQuadData.meshWidth * sprite.config.scale);
			// worldSizeX 5, original width 1 and scale 2 give 2.5, rounded up to 3 tiles; a size
			// of 0 still gives 1 tile.
			sprite.config.tilesX = Mathf.Max(1, Mathf.CeilToInt(s1));
			s1 = worldSizeY / (sprite.originalQuadData.meshHeight * sprite.config.scale);
			sprite.config.tilesY = Mathf.Max(1, Mathf.CeilToInt(s1));
			// The mesh is rebuilt at the new tile counts before the stretch or crop reads its
			// vertices.
			sprite.RegenerateMesh();
			if (mode == ScaleMode.TileAndStretch)
				ApplyStretch(mesh);
			else if (mode == ScaleMode.TileAndCropX)
				ApplyCropX(mesh);
			else if (mode == ScaleMode.TileAndCropY)
				ApplyCropY(mesh);
		}
		
		GetComponent<MeshFilter>().sharedMesh.RecalculateBounds();
		sprite.RaiseRegenerationEvent();
	}

	public virtual void Rescale()
	{
		var mesh =  GetComponent<MeshFilter>().sharedMesh;

		// With no mesh or an invalid sprite, nothing changes, not even the clamping below.
		if (mesh == null || !sprite.sprite.IsValid())
			return;

		// The clamped values are written back to the fields.
		worldSizeX = Mathf.Max(worldSizeX, 0f);
		worldSizeY = Mathf.Max(worldSizeY, 0f);

		Rescale (mesh);
	}
}
