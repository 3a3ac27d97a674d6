/*
 * VertData holds one vertex's position, uv, color and index. QuadData keeps a quad's four corners
 * picked from a mesh, measures them, and writes them as four vertices and two triangles into
 * caller arrays: alone through CreateQuadMesh and CreateTo, or at an offset in a larger mesh
 * through PushTo. Here "top" means the smaller y, so meshHeight is positive. The static Bounds
 * methods measure one mesh or all meshes under a transform.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class VertData
{
	public Vector3 pos;
	public Vector2 uv;
	public Color color;
	public int index;
	
	public VertData (int index, Vector3 pos, Vector2 uv, Color color)
	{
		this.index = index;
		this.pos = pos;
		this.uv = uv;
		this.color = color;
	}
}

[Serializable]
public partial class QuadData
{
	public VertData topLeft;
	public VertData topRight;
	public VertData bottomLeft;
	public VertData bottomRight;
	
	public QuadData()
	{
	}

	public QuadData (Mesh fromMesh)
	{
		Vector3[] verts = fromMesh.vertices;
		Vector2[] uvs = fromMesh.uv;
		Color[] colors = fromMesh.colors;
		
		// A mesh without colors gets default colors, with every channel zero.
		if(colors.Length == 0)
			colors = new Color[verts.Length];
		
		int arrayTopLeft = 0, arrayTopRight  = 0, arrayBottomLeft = 0, arrayBottomRight = 0;

		// A vertex takes a corner slot when both its coordinates are at least as extreme as the
		// current pick; ties go to the later index. For an axis-aligned rectangle, each slot gets
		// its own vertex. The mesh needs at least one vertex and one uv per vertex.
		for (int i = 0; i < verts.Length; i++)
		{
			Vector3 v = verts [i];

			if (v.x <= verts [arrayTopLeft].x && v.y <= verts [arrayTopLeft].y)
				arrayTopLeft = i;
			if (v.x >= verts [arrayTopRight].x && v.y <= verts [arrayTopRight].y)
				arrayTopRight = i;
			if (v.x <= verts [arrayBottomLeft].x && v.y >= verts [arrayBottomLeft].y)
				arrayBottomLeft = i;
			if (v.x >= verts [arrayBottomRight].x && v.y >= verts [arrayBottomRight].y)
				arrayBottomRight = i;
		}

		topLeft = new VertData (arrayTopLeft, verts [arrayTopLeft], uvs [arrayTopLeft], colors [arrayTopLeft]);
		topRight = new VertData (arrayTopRight, verts [arrayTopRight], uvs [arrayTopRight], colors [arrayTopRight]);
		bottomLeft = new VertData (arrayBottomLeft, verts [arrayBottomLeft], uvs [arrayBottomLeft], colors [arrayBottomLeft]);
		bottomRight = new VertData (arrayBottomRight, verts [arrayBottomRight], uvs [arrayBottomRight], colors [arrayBottomRight]);		
	}

	public float meshWidth
	{
		get
		{
			// Corners at x -0.5 and 0.5 give a width of 1.
			return topRight.pos.x - topLeft.pos.x;
		}
	}

	public float meshHeight
	{
		get
		{
			return bottomLeft.pos.y - topLeft.pos.y;
		}
	}
	
	public Color[] colors
	{
		get
		{
			// Same corner order as PushTo writes.
			return new Color[4] {topLeft.color, topRight.color, bottomRight.color, bottomLeft.color};
		}
	}
	
	public static void Bounds (Transform target, out Vector3 size, out Vector3 center)
	{
		Bounds (target, out size, out center, 0f);
	}

	// The box, in target's own space, around the meshes under target, widened by padding on each side in x and y.
	public static void Bounds (Transform target, out Vector3 size, out Vector3 center, float padding)
	{
		Vector3 min = new Vector3 (float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		Vector3 max = new Vector3 (float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
		bool isFound = false;

		foreach (MeshFilter filter in target.GetComponentsInChildren<MeshFilter> ())
		{
			if (filter.sharedMesh == null)
				continue;

			foreach (Vector3 v in filter.sharedMesh.vertices)
			{
				// Each vertex goes from mesh space to world space to target space, so child
				// offsets, rotations and scales all count.
				Vector3 p = target.InverseTransformPoint (filter.transform.TransformPoint (v));
				min = new Vector3 (Mathf.Min (min.x, p.x), Mathf.Min (min.y, p.y), Mathf.Min (min.z, p.z));
				max = new Vector3 (Mathf.Max (max.x, p.x), Mathf.Max (max.y, p.y), Mathf.Max (max.z, p.z));
				isFound = true;
			}
		}

		if (!isFound)
		{
			size = Vector3.zero;
			center = Vector3.zero;
			return;
		}

		// Padding is added on both sides in x and y only; a width of 2 with padding 0.1 gives 2.2.
		size = (max - min) + new Vector3 (padding * 2f, padding * 2f, 0f);
		center = (max + min) / 2f;
	}
	
	static public Rect Bounds (Mesh fromMesh)
	{
		Vector3[] verts = fromMesh.vertices;
		// Starting at the first vertex keeps the origin out of the rect unless the mesh covers it;
		// an empty mesh gives a zero rect.
		var rect = verts.Length > 0 ? new Rect (verts [0].x, verts [0].y, 0f, 0f) : new Rect();
		foreach (Vector3 v in verts)
		{
			// Setting yMin and the other edges moves only that edge and keeps the opposite one.
			rect.yMin = Mathf.Min (rect.yMin, v.y);
			rect.xMin = Mathf.Min (rect.xMin, v.x);
			rect.yMax = Mathf.Max (rect.yMax, v.y);
			rect.xMax = Mathf.Max (rect.xMax, v.x);
		}
		return rect;		
	}
	
	public Mesh CreateQuadMesh()
	{
		// Builds a new mesh with this quad in slot 0, with no offset or scale.
		Mesh m = new Mesh();
		
		Vector3[] verts = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		Color[] colors = new Color[4];
		int[] triangles = new int[6];
		
		// Now all we need do is push out some verts, uvs and triangle indexes.
		PushTo(ref verts, ref uvs, ref triangles, ref colors, Vector3.zero, 0);

		// voila, one little quad mesh.

		m.vertices = verts;
		m.uv = uvs;
		m.colors = colors;

		m.triangles = triangles;
		return m;

	}

	public void CreateTo(ref Mesh mesh)
	{
		
		// Replaces the vertex, uv, triangle and color arrays of the mesh passed in with this
		// single quad.
		Vector3[] verts = new Vector3[4];
		Vector2[] uvs = new Vector2[4];
		int[] triangles = new int[6];
		Color[] colors = new Color[4];
		
		// Now all we need do is push out some verts, uvs and triangle indexes.
		PushTo(ref verts, ref uvs, ref triangles, ref colors, Vector3.zero, 0);
		
		// voila, one little quad mesh.
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.colors = colors;
	}

	// pushes out some verts, triangles and uvs to input refs.
	public void PushTo (ref Vector3[] verts, ref Vector2[] uvs, ref int[] triangles, ref Color[] colors, Vector3 vertOffset, int index)
	{
		PushTo (ref verts, ref uvs, ref triangles, ref colors, vertOffset, index, 1f);	
	}
	
	public void PushTo (ref Vector3[] verts, ref Vector2[] uvs, ref int[] triangles, ref Color[] colors, Vector3 vertOffset, int index, float scaleX)
	{
		PushTo (ref verts, ref uvs, ref triangles, ref colors, vertOffset, index, scaleX, 1f);		
	}
		
	public void PushTo (ref Vector3[] verts, ref Vector2[] uvs, ref int[] triangles, ref Color[] colors, Vector3 vertOffset, int index, float scaleX, float scaleY)
	{
		// Only x and y are scaled, then the offset is added: topLeft (-0.5,0.5,0) with scaleX 2
		// and offset (3,0,0) gives (2,0.5,0).
		verts [index] = vertOffset + new Vector3 (topLeft.pos.x * scaleX, topLeft.pos.y * scaleY, topLeft.pos.z);
		verts [index + 1] = vertOffset + new Vector3 (topRight.pos.x * scaleX, topRight.pos.y * scaleY, topRight.pos.z);
		verts [index + 2] = vertOffset + new Vector3 (bottomRight.pos.x * scaleX, bottomRight.pos.y * scaleY, bottomRight.pos.z);
		verts [index + 3] = vertOffset + new Vector3 (bottomLeft.pos.x * scaleX, bottomLeft.pos.y * scaleY, bottomLeft.pos.z);
		
		uvs [index] = topLeft.uv;
		uvs [index + 1] = topRight.uv;
		uvs [index + 2] = bottomRight.uv;
		uvs [index + 3] = bottomLeft.uv;

		colors [index] = topLeft.color;
		colors [index + 1] = topRight.color;
		colors [index + 2] = bottomRight.color;
		colors [index + 3] = bottomLeft.color;

		// index is the first vertex slot and is expected to be a multiple of 4. Index 8 fills
		// triangle slots 12 to 17 with 8,9,10 and 8,10,11. The arrays must reach index+3 and
		// offset+5.
		int offset = (index / 4) * 6;
		triangles [offset] = index;
		triangles [offset + 1] = index + 1;
		triangles [offset + 2] = index + 2;
		triangles [offset + 3] = index;
		triangles [offset + 4] = index + 2;
		triangles [offset + 5] = index + 3;
	}
}
