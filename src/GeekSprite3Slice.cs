using UnityEngine;

// A bar of three GeekSprites: the middle one is stretched (by its config.scaleX) and the two ends
// follow its edges each time it is regenerated.
public class GeekSprite3Slice : MonoBehaviour {

	public GeekSprite left;
	public GeekSprite middle;
	public GeekSprite right;

	void OnEnable() {
		// Subscribed only while enabled, matched by the removal in OnDisable.
		if (middle != null)
			middle.OnSpriteRegenerated += HandleSpriteRegeneration;
	}

	void OnDisable() {
		if (middle != null)
			middle.OnSpriteRegenerated -= HandleSpriteRegeneration;
	}

	void Start() {
		// Aligns once at start, since the middle may have been regenerated before this subscribed.
		HandleSpriteRegeneration();
	}

	// Puts the left end against the middle's left edge and the right end against its right edge.
	public void HandleSpriteRegeneration() {
		Vector2 middleMin, middleMax;
		if (middle == null || !GeekSprite9Slice.MeshExtents(middle, out middleMin, out middleMax))
			return;
		Vector3 middlePos = middle.transform.localPosition;

		Vector2 min, max;
		if (left != null && GeekSprite9Slice.MeshExtents(left, out min, out max)) {
			Vector3 pos = left.transform.localPosition;
			// Example: the middle at x 0 spans -2 to 2 and the left end's max x is 1, so the left
			// end goes to -3.
			left.transform.localPosition = new Vector3(middlePos.x + middleMin.x - max.x, pos.y, pos.z);
		}
		if (right != null && GeekSprite9Slice.MeshExtents(right, out min, out max)) {
			Vector3 pos = right.transform.localPosition;
			right.transform.localPosition = new Vector3(middlePos.x + middleMax.x - min.x, pos.y, pos.z);
		}
	}
}
