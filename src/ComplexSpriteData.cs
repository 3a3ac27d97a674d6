/*
 * Turns a polygon outline into a flat textured mesh. The points are triangulated, centred on the
 * origin and scaled by the texture's pixel width. The same points are reused as UVs inside the
 * texture's atlas rectangle, or the whole texture when no atlas is set.
 */
using UnityEngine;

[System.Serializable]
public class ComplexSpriteData {

	public Texture2D texture;
	public Vector2[] points;
	public ComplexSpriteAtlas atlas;
	public float pixelScale = 0.001f;

	public Mesh Generate () {
		Triangulator triangulator = new Triangulator(points);
		int[] tris = triangulator.Triangulate();

		float size = texture.width * pixelScale;
		float width = texture.width;
		float height = texture.height;
		float aspect = width / height;

		Vector3[] verts = new Vector3[points.Length];
		Color[] colors = new Color[points.Length];
		Vector2[] uvs = new Vector2[points.Length];

		for (int i=0; i<points.Length; i++) {
			// For a 512x256 texture with pixelScale 0.001: size is 0.512 and aspect is 2, so point
			// (1,1) lands at (0.512, 0.256).
			verts[i] = new Vector3((points[i].x - 0.5f) * aspect * size, (points[i].y - 0.5f) * size, 0f);
			colors[i] = Color.white;

			Rect offset = atlas != null ? atlas.Offset(texture) : new Rect(0,0,1,1);
			float u = points[i].x * offset.width + offset.x;
			float v = points[i].y * offset.height + offset.y;
			uvs[i] = new Vector2(u, v);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}
}
