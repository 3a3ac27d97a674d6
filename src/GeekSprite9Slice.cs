using UnityEngine;

// A button or panel background made of nine GeekSprites: four corners kept at their own size, four
// edges stretched along one axis and a middle stretched along both, so that the whole fills
// worldSizeX by worldSizeY. The ChangeTo* calls tint it for what the button costs or whether it is locked.
public class GeekSprite9Slice : MonoBehaviour {

	static readonly Color CREDITS = new Color(.2f, .8f, .35f);
	static readonly Color ARCLITE = new Color(.6f, .3f, 1f);
	static readonly Color COPPER = new Color(.72f, .45f, .2f);

	public GeekSprite topLeft;
	public GeekSprite top;
	public GeekSprite topRight;
	public GeekSprite left;
	public GeekSprite middle;
	public GeekSprite right;
	public GeekSprite bottomLeft;
	public GeekSprite bottom;
	public GeekSprite bottomRight;

	// the size of the whole; 0 keeps the middle at its own size along that axis
	public float worldSizeX;
	public float worldSizeY;

	void Start() {
		Rescale();
	}

	public void ChangeToWhite() {
		ChangeTo(Color.white);
	}

	public void ChangeToGold() {
		ChangeTo(GameColours.GOLD);
	}

	public void ChangeToCrystal() {
		ChangeTo(GameColours.CRYSTAL);
	}

	public void ChangeToLocked() {
		ChangeTo(GameColours.UI_MARKET_LOCKED);
	}

	public void ChangeToCredits() {
		ChangeTo(CREDITS);
	}

	public void ChangeToArclite() {
		ChangeTo(ARCLITE);
	}

	public void ChangeToCopper() {
		ChangeTo(COPPER);
	}

	void ChangeTo(Color newColour) {
		foreach (GeekSprite piece in Pieces()) {
			if (piece == null)
				continue;
			Color c = newColour;
			// Each piece keeps its own alpha; only the hue changes.
			c.a = piece.config.alpha;
			piece.config.color = c;
			piece.UpdateColors();
		}
	}

	GeekSprite[] Pieces() {
		return new GeekSprite[] { topLeft, top, topRight, left, middle, right, bottomLeft, bottom, bottomRight };
	}

	// Stretches the edges and the middle to the world size and puts the nine pieces edge to edge,
	// centred on this transform.
	public virtual void Rescale() {
		// All four corners are sized from topLeft.
		float cornerX = NaturalWidth(topLeft);
		float cornerY = NaturalHeight(topLeft);
		// Example: worldSizeX 10 with corners 2 wide leaves 6 for the middle. A size below two
		// corners gives 0, not a negative width.
		float middleX = worldSizeX > 0f ? Mathf.Max(0f, worldSizeX - cornerX * 2f) : NaturalWidth(middle);
		// With no world height, the middle takes the left edge's own height so that the sides line
		// up.
		float middleY = worldSizeY > 0f ? Mathf.Max(0f, worldSizeY - cornerY * 2f) : NaturalHeight(left);

		Stretch(top, middleX, -1f);
		Stretch(bottom, middleX, -1f);
		Stretch(left, -1f, middleY);
		Stretch(right, -1f, middleY);
		Stretch(middle, middleX, middleY);

		float halfX = cornerX + middleX / 2f;
		float halfY = cornerY + middleY / 2f;
		// Left edges of the three columns. With corners 2 wide and a middle of 6, halfX is 5 and
		// the columns start at -5, -3 and 3.
		float[] columns = new float[] { -halfX, -halfX + cornerX, halfX - cornerX };
		float[] rows = new float[] { halfY, halfY - cornerY, -halfY + cornerY };

		GeekSprite[] pieces = Pieces();
		// Pieces() is in row order, so i%3 is the column and i/3 the row.
		for (int i = 0; i < pieces.Length; i++) {
			Place(pieces[i], columns[i % 3], rows[i / 3]);
		}
	}

	static bool IsDrawable(GeekSprite piece) {
		return piece != null && piece.sprite != null && piece.sprite.IsValid();
	}

	static float NaturalWidth(GeekSprite piece) {
		return IsDrawable(piece) ? piece.originalQuadData.meshWidth * piece.config.scale : 0f;
	}

	static float NaturalHeight(GeekSprite piece) {
		return IsDrawable(piece) ? piece.originalQuadData.meshHeight * piece.config.scale : 0f;
	}

	// sets the piece's stretch so that it is width by height (a negative size keeps that axis as it is)
	static void Stretch(GeekSprite piece, float width, float height) {
		if (!IsDrawable(piece))
			return;
		float naturalX = NaturalWidth(piece);
		float naturalY = NaturalHeight(piece);
		// A piece with no natural size keeps its scale rather than divide by zero.
		if (width >= 0f && naturalX > 0f)
			piece.config.scaleX = width / naturalX;
		if (height >= 0f && naturalY > 0f)
			piece.config.scaleY = height / naturalY;
		// Regenerated right away so that Place measures the stretched mesh.
		piece.RegenerateMesh();
	}

	// moves the piece so that its mesh's left edge is at x and its top edge at y
	static void Place(GeekSprite piece, float x, float y) {
		Vector2 min, max;
		if (!IsDrawable(piece) || !MeshExtents(piece, out min, out max))
			return;
		Vector3 pos = piece.transform.localPosition;
		// Subtracting the mesh's own min x and max y puts its left edge at x and its top edge at
		// y, wherever the mesh origin is.
		piece.transform.localPosition = new Vector3(x - min.x, y - max.y, pos.z);
	}

	// the smallest and largest x and y of the piece's current mesh, in its own space
	public static bool MeshExtents(GeekSprite piece, out Vector2 min, out Vector2 max) {
		min = max = Vector2.zero;
		Mesh mesh = piece.meshFilter.sharedMesh;
		if (mesh == null || mesh.vertices.Length == 0)
			return false;
		// Seeded from the first vertex, not zero, so a mesh lying wholly off the origin still gets
		// its true extents.
		min = max = new Vector2(mesh.vertices[0].x, mesh.vertices[0].y);
		foreach (Vector3 v in mesh.vertices) {
			min = new Vector2(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y));
			max = new Vector2(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y));
		}
		return true;
	}
}
