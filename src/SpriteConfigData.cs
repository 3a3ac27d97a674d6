using UnityEngine;

// How a GeekSprite lays out its sprite: scale, tiling, padding, alignment, UV trims, crop and the
// colour of its four corners. GeekSprite.RegenerateMesh builds the mesh from it.
[System.Serializable]
public class SpriteConfigData {

	/// <summary>
	/// Rows run bottom to top, and each row runs left to right.
	/// </summary>
	public enum Align {
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		LEFT_CENTER,
		CENTER,
		RIGHT_CENTER,
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT
	}

	public Align alignType = Align.BOTTOM_LEFT;

	// overall scale, and the extra stretch along each axis
	public float scale = 1f;
	public float scaleX = 1f;
	public float scaleY = 1f;

	// the sprite repeated tilesX across and tilesY down, paddingX apart across and overlapping paddingY down
	public int tilesX = 1;
	public int tilesY = 1;
	public float paddingX = 0f;
	public float paddingY = 0f;
	public float offsetZ = 0f;

	// texels trimmed off each edge of the UVs
	public float contractUVLeft = 0f;
	public float contractUVTop = 0f;
	public float contractUVRight = 0f;
	public float contractUVBottom = 0f;

	// mirror the UVs, or mirror every other tile (tileUV) so tiles meet seamlessly
	public bool swapUVX = false;
	public bool swapUVY = false;
	public bool tileUVX = false;
	public bool tileUVY = false;

	// the part of the whole shown, as fractions: xMax/yMax below 1 crop the right/bottom
	public Rect crop = new Rect(0f, 0f, 1f, 1f);

	// top left, top right, bottom right, bottom left
	public Color[] colors = new Color[] { Color.white, Color.white, Color.white, Color.white };

	/// <summary>
	/// Each tile takes four vertices and six indices (two triangles). For example, 3×2 tiles give
	/// 24 vertices and 36 indices.
	/// </summary>
	public int totalVerts {
		get { return tilesX * tilesY * 4; }
	}

	public int totalTri {
		get { return tilesX * tilesY * 6; }
	}

	// one colour for the whole sprite; reads the top left corner
	public Color color {
		get { return colors[0]; }
		set {
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = value;
			}
		}
	}

	// the alpha of every corner, keeping their colours
	public float alpha {
		// This reads the top left corner only; the setter writes all corners.
		get { return colors[0].a; }
		set {
			for (int i = 0; i < colors.Length; i++) {
				Color c = colors[i];
				c.a = value;
				colors[i] = c;
			}
		}
	}
}
