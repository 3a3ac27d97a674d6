/*
 * Builds the renderable mesh for a sprite. RegenerateMesh lays out a grid of copies of the
 * referenced sprite's QuadData, shifts and mirrors their UVs, aligns and optionally crops the
 * result, applies corner colors, then raises OnSpriteRegenerated. SwapSprite stores a new sprite
 * and config and rebuilds; Awake calls it on load, and AnimatedGeekSprite calls it on each frame
 * change. The MeshFilter and MeshRenderer are cached after the first lookup. currentQuadData is a
 * cached reading of the built mesh that each regeneration clears.
 */
using UnityEngine;

[ExecuteInEditMode ()]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class GeekSprite : MonoBehaviour {

	public event System.Action OnSpriteRegenerated;

	public const float DEPTH_ALTERATION = 0.0f;
	public GeekSpriteReference sprite;

	private QuadData _currentQuadData;

    private MeshFilter _meshFilter;
	public SpriteConfigData config = new SpriteConfigData();
	public bool showEditorDetails = true;

	private MeshRenderer _meshRenderer;

	[ContextMenu("UV Shift 1")]
	public void SetShiftTo1 () {
		config.contractUVTop = 1;
		config.contractUVBottom = 1;
		config.contractUVLeft = 1;
		config.contractUVRight = 1;
	}

	[ContextMenu("Set Middle 1x1")]
	public void SetMiddle1x1 () {
	}

	public QuadData originalQuadData {
		// Null when no sprite is assigned; otherwise the sprite index resolves it on each read.
		get { return sprite == null ? null : sprite.data; }
	}

	public QuadData currentQuadData {
		get {
			// Built lazily from the current shared mesh and reused until RaiseRegenerationEvent
			// clears it.
			if (_currentQuadData == null) {
				return _currentQuadData = new QuadData(meshFilter.sharedMesh);
			} else {
				return _currentQuadData;
			}
		}
	}

	public MeshFilter meshFilter {
		get {
			if (_meshFilter == null) {
				return _meshFilter = GetComponent<MeshFilter>();
			} else {
				return _meshFilter;
			}
		}
	}

	public MeshRenderer meshRenderer {
		get {
			if (_meshRenderer == null) {
				return _meshRenderer = GetComponent<MeshRenderer>();
			} else {
				return _meshRenderer;
			}
		}
	}

	void Awake() {
		// In the editor the mesh is always rebuilt on load; in play mode it is rebuilt only for
		// objects not marked static.
		if (!Application.isPlaying || !gameObject.isStatic)
			SwapSprite(sprite);
	}

	public void ClearMesh() {
		// Dropping the shared mesh makes RegenerateMesh start from a new Mesh in edit mode instead
		// of reusing the old one.
		meshFilter.sharedMesh = null;
		RegenerateMesh();
	}

	void OnDestroy() {
		if (Application.isPlaying) {
			// In play mode, the mesh that RegenerateMesh edited is destroyed along with the
			// object.
			Destroy(meshFilter.mesh);
			meshFilter.mesh = null;
		}
	}

	public void RaiseRegenerationEvent() {
		// Clearing the cache makes the next currentQuadData read measure the newly built mesh.
		_currentQuadData = null;
		if(OnSpriteRegenerated!=null)OnSpriteRegenerated();
	}

	public void SwapSprite (GeekSpriteReference newSprite, SpriteConfigData newConfig) {
		// A null or unresolvable reference is ignored, leaving both sprite and config as they
		// were.
		if(newSprite == null || !newSprite.IsValid())
			return;
		this.config = newConfig;
		this.sprite = newSprite;
		RegenerateMesh();
	}
	
	public void SwapSprite (GeekSpriteReference newSprite) {
		SwapSprite (newSprite, config);
	}

	public void RegenerateMesh () {
		if(sprite == null)
			return;

		// The material is assigned before the size check, so it changes even when the vertex limit
		// stops the rebuild.
		meshRenderer.sharedMaterial = sprite.collection.LoadMaterial();
		// Above 50000 vertices the mesh is left untouched and no regeneration event is raised.
		if (config.totalVerts > 50000)
			return;
		Vector3[] verts = new Vector3[config.totalVerts];
		Vector2[] uvs = new Vector2[config.totalVerts];
		int[] tris = new int[config.totalTri];
		Color[] colors = new Color[config.totalVerts];

		float x=0;
		float y=0;

		Mesh mesh = Application.isPlaying ? meshFilter.mesh : (meshFilter.sharedMesh == null ? new Mesh() : meshFilter.sharedMesh);

		// vertsCount counts tiles; PushTo gets vertsCount*4 as its base index, so each tile
		// occupies four vertices.
		int vertsCount = 0;
		for (int iX=0; iX<config.tilesX; iX++) {
			for (int iY=0; iY<config.tilesY; iY++) {
				// Rows go downward because y is negated. The parity term yields 0 in both
				// branches, so each tile's z is config.offsetZ.
				originalQuadData.PushTo(ref verts, ref uvs, ref tris, ref colors, new Vector3(x, -y, (iX%2==((iY%2==0)?0:1)?0:0)+config.offsetZ), vertsCount*4, config.scaleX*config.scale, config.scaleY*config.scale);
				vertsCount++;
				// Rows step by the scaled tile height minus paddingY, so a positive paddingY makes
				// rows overlap.
				y+=originalQuadData.meshHeight*(config.scaleY*config.scale) - config.paddingY;
			}
			y=0;
			// Columns step by the scaled width plus paddingX; width 1, scaleX 1, scale 2 and
			// paddingX 0.1 put columns at x 0, 2.1 and 4.2.
			x+=originalQuadData.meshWidth*(config.scaleX*config.scale) + config.paddingX;
		}

		Texture myTexture = meshRenderer.sharedMaterial.mainTexture;
		// One texel in UV units, so contractUV values count texels; on a 512-wide texture,
		// contractUVLeft 1 moves the left UVs in by 1/512.
		float texX = 1.0f/(float)myTexture.width;
		float texY = 1.0f/(float)myTexture.height;
		for (int i=0; i<uvs.Length; i+=4) {
			// Going by the signs, each tile's vertices run top-left, top-right, bottom-right,
			// bottom-left, and each edge is pulled inward.
			uvs[i] += new Vector2(texX*config.contractUVLeft, texY*-config.contractUVTop);
			uvs[i+1] += new Vector2(texX*-config.contractUVRight, texY*-config.contractUVTop);
			uvs[i+2] += new Vector2(texX*-config.contractUVRight, texY*config.contractUVBottom);
			uvs[i+3] += new Vector2(texX*config.contractUVLeft, texY*config.contractUVBottom);

			// i%8==0 marks every other tile in fill order. Without tileUVX, swapUVX mirrors every
			// tile horizontally. With tileUVX, alternate tiles are mirrored: the even ones when
			// swapUVX is off and the odd ones when it is on.
			if((config.swapUVX && (!config.tileUVX || (i%8!=0))) ||
			   (!config.swapUVX && config.tileUVX && (i%8==0))) {
				Vector2 tempUv = uvs[i];
				uvs[i] = uvs[i+1];
				uvs[i+1]=tempUv;
				
				tempUv = uvs[i+3];
				uvs[i+3]=uvs[i+2];
				uvs[i+2]=tempUv;
			}

			// The same rule for vertical mirroring, swapping the top pair with the bottom pair.
			if ((config.swapUVY && (!config.tileUVY || (i%8!=0))) ||
			    (!config.swapUVY && config.tileUVY && (i%8==0))) {
				Vector2 tempUv = uvs[i];
				uvs[i] = uvs[i+3];
				uvs[i+3]=tempUv;
				
				tempUv = uvs[i+1];
				uvs[i+1]=uvs[i+2];
				uvs[i+2]=tempUv;
			}
		}
		// Clearing first keeps the new triangle indices from being checked against an old, shorter
		// vertex array.
		mesh.Clear();
		
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = tris;
		
		// BOTTOM_LEFT keeps positions as laid out; the other alignments shift each vertex by all
		// or half of the whole mesh's width and height as QuadData measures them.
		if (config.alignType != SpriteConfigData.Align.BOTTOM_LEFT) {
			QuadData totalQuad = new QuadData(mesh);

			for (int i=0; i<verts.Length; i++) {
				if(config.alignType == SpriteConfigData.Align.CENTER) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth/2f), verts[i].y - (totalQuad.meshHeight/2f), verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.BOTTOM_CENTER) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth/2f), verts[i].y, verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.BOTTOM_RIGHT) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth), verts[i].y, verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.LEFT_CENTER) {
					verts[i] = new Vector3(verts[i].x, verts[i].y - (totalQuad.meshHeight/2f), verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.RIGHT_CENTER) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth), verts[i].y - (totalQuad.meshHeight/2f), verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.TOP_CENTER) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth/2f), verts[i].y - (totalQuad.meshHeight), verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.TOP_LEFT) {
					verts[i] = new Vector3(verts[i].x, verts[i].y - (totalQuad.meshHeight), verts[i].z);
				} else if (config.alignType == SpriteConfigData.Align.TOP_RIGHT) {
					verts[i] = new Vector3(verts[i].x - (totalQuad.meshWidth), verts[i].y - (totalQuad.meshHeight), verts[i].z);
				}
			}

			// verts is a local array, so the shifted positions must be written back to the mesh.
			mesh.vertices = verts;
		}
		// Crop runs only when crop.xMax or crop.yMax differs from 1.
		if(!FloatExtensions.Approximately(config.crop.xMax,1f) || !FloatExtensions.Approximately(config.crop.yMax,1f)) {
			ApplyCrop(mesh);
		}
		
		
		mesh.Optimize();
		mesh.RecalculateNormals();
		meshFilter.mesh = mesh;
		meshFilter.sharedMesh.RecalculateBounds ();
		// Replaces the colors assigned above with the config.colors pattern.
		UpdateColors();
		RaiseRegenerationEvent();
	}

	void ApplyCrop(Mesh mesh) {
		QuadData meshData = new QuadData(mesh);

		// The shrink amount is width*(xMax-1); for width 2 and xMax 0.75 it is -0.5.
		float sizeAlterationX = -(meshData.meshWidth-(meshData.meshWidth*config.crop.xMax));
		float sizeAlterationY = -(meshData.meshHeight-(meshData.meshHeight*config.crop.yMax));
		
		Vector3[] verts = mesh.vertices;
		Vector2[] uvs = mesh.uv ;

		// The UV width and height spanned by the whole mesh's corners.
		float texSizeAlterationX = -(meshData.bottomLeft.uv.x-meshData.bottomRight.uv.x);
		float texSizeAlterationY = (meshData.topRight.uv.y-meshData.bottomRight.uv.y);

		// The shrink as a fraction of one original tile's scaled size, so the UVs move by the same
		// fraction of their span. With tile width 1, scale 2 and UV width 0.25, the -0.5 shrink
		// gives a ratio of -0.25 and a UV shift of -0.0625.
		float texRatioShiftX = sizeAlterationX / (originalQuadData.meshWidth * config.scale);
		float texRatioShiftY = sizeAlterationY / (originalQuadData.meshHeight * config.scale);

		// Only the bottom-left, top-right and bottom-right corners move; the top-left corner stays
		// in place.
		meshData.bottomLeft.pos 	+= new Vector3(0,sizeAlterationY,0);
		meshData.topRight.pos 		+= new Vector3(sizeAlterationX,0,0);
		meshData.bottomRight.pos 	+= new Vector3(sizeAlterationX,sizeAlterationY,0);

		meshData.bottomLeft.uv 	+= new Vector2(0, texSizeAlterationY * texRatioShiftY);
		meshData.topRight.uv 		+= new Vector2(texSizeAlterationX * texRatioShiftX,0);
		meshData.bottomRight.uv 	+= new Vector2(texSizeAlterationX * texRatioShiftX, texSizeAlterationY * texRatioShiftY);

		verts[meshData.bottomLeft.index] = meshData.bottomLeft.pos;
		verts[meshData.topRight.index] = meshData.topRight.pos;
		verts[meshData.bottomRight.index] = meshData.bottomRight.pos;

		uvs[meshData.bottomLeft.index] = meshData.bottomLeft.uv ;
		uvs[meshData.topRight.index] = meshData.topRight.uv;
		uvs[meshData.bottomRight.index] = meshData.bottomRight.uv;

		mesh.vertices = verts;
		mesh.uv = uvs;
	}

	public void UpdateColors () {
		Mesh mesh = meshFilter.sharedMesh;
		if(mesh==null)
			return;
		Color[] colors = new Color[config.totalVerts];
		for (int i=0; i<colors.Length; i++) {
			// config.colors is read cyclically by i%4, giving every tile the same four corner
			// colors; it needs at least four entries.
			colors[i] = config.colors[i%4];
		}
		mesh.colors = colors;
	}
}
