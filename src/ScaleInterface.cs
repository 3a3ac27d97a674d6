/*
 * Keeps UI objects pinned to the edges, corners or centre of a screen-sized rectangle, measured in
 * world units at one unit per ten pixels with y running downward. On Awake, every
 * InterfaceAlignment found under this object is reparented under one of nine anchor transforms,
 * and each anchor is created the first time it is needed. Each frame, Update checks whether the
 * screen size has changed. When it has, UpdateProportions recentres the orthographic cameras and
 * UpdateHolders moves the anchors to the new edges, and it can also rescale them. The anchor
 * fields are shared state: PositionAnchor assigns them and UpdateHolders reads them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScaleInterface : MonoBehaviour
{
	/// <summary>
	/// Design size in pixels. Anchors are first laid out from this size, before Update applies the
	/// real screen size.
	/// </summary>
	public Dimensions dimensions = new Dimensions(480, 320);
	public Camera cam;
	public List<Camera> extraCams;

	/// <summary>
	/// Ratio of the current width to the design width, for example 960 / 480 = 2. UpdateProportions
	/// recomputes it.
	/// </summary>
	[HideInInspector]
	public float wFactor = 1;

	[HideInInspector]
	public float hFactor = 1;

	public bool scaleChildren;

	/// <summary>
	/// Snapshot of the design size taken in Awake, which the scale factors divide by. EditorUpdate
	/// replaces it with the current dimensions.
	/// </summary>
	private Dimensions originalDimensions;

	/// <summary>
	/// The nine anchors stay null until ParentToAnchor first needs that alignment. UpdateHolders
	/// skips any anchor that is still null.
	/// </summary>
	private Transform topLeft;
	private Transform topRight;
	private Transform bottomLeft;
	private Transform bottomRight;
	private Transform centerLoc;
	private Transform leftCenter;
	private Transform rightCenter;
	private Transform topCenter;
	private Transform bottomCenter;

	private int lastWidth;
	private int lastHeight;
	/// <summary>
	/// Number of anchors created so far. Update does nothing while this is zero.
	/// </summary>
	private int anchorCount;


	void Awake()
	{
		// Takes the copy before the alignments are applied, so later edits to dimensions don't
		// change the baseline.
		originalDimensions = new Dimensions(dimensions.width, dimensions.height);
		ApplyInterfaceAlignments();
	}

	public void ApplyInterfaceAlignments()
	{
		// The true argument also collects inactive children, so hidden UI gets anchored too.
		InterfaceAlignment[] alignments = gameObject.GetComponentsInChildren<InterfaceAlignment>(true);

		foreach (InterfaceAlignment ia in alignments)
		{
			AddInterfaceGameObject(ia.transform, ia.scaleAlignment);
		}
	}

	public virtual void AddInterfaceGameObject(Transform targTransform, ScaleAlignment scaleAlignment)
	{
		switch (scaleAlignment)
		{
			case ScaleAlignment.TOP_LEFT:
				ParentToAnchor(targTransform, scaleAlignment, topLeft);
				break;

			case ScaleAlignment.TOP_CENTER:
				ParentToAnchor(targTransform, scaleAlignment, topCenter);
				break;

			case ScaleAlignment.TOP_RIGHT:
				ParentToAnchor(targTransform, scaleAlignment, topRight);
				break;

			case ScaleAlignment.RIGHT_CENTER:
				ParentToAnchor(targTransform, scaleAlignment, rightCenter);
				break;

			case ScaleAlignment.BOTTOM_RIGHT:
				ParentToAnchor(targTransform, scaleAlignment, bottomRight);
				break;

			case ScaleAlignment.BOTTOM_CENTER:
				ParentToAnchor(targTransform, scaleAlignment, bottomCenter);
				break;

			case ScaleAlignment.BOTTOM_LEFT:
				ParentToAnchor(targTransform, scaleAlignment, bottomLeft);
				break;

			case ScaleAlignment.LEFT_CENTER:
				ParentToAnchor(targTransform, scaleAlignment, leftCenter);
				break;

			case ScaleAlignment.CENTER:
				ParentToAnchor(targTransform, scaleAlignment, centerLoc);
				break;
		}
	}

	/// <summary>
	/// The anchor argument is a copy of the field. PositionAnchor is what stores a new anchor back
	/// into the matching field, so later calls for the same alignment reuse it.
	/// </summary>
	protected void ParentToAnchor(Transform targTransform, ScaleAlignment scaleAlignment, Transform anchor)
	{
		if (anchor == null)
		{
			GameObject newAnchor = new GameObject("UI_" + scaleAlignment);
			anchor = newAnchor.transform;
			newAnchor.transform.parent = transform;
			PositionAnchor(newAnchor.transform, scaleAlignment);
			anchorCount++;
		}

		// The object's x/y offset from the anchor is measured in world space and kept as its local
		// position, while its local z stays as it was.
		targTransform.parent = anchor;
		targTransform.localPosition = new Vector3(targTransform.position.x - anchor.position.x, targTransform.position.y - anchor.position.y, targTransform.localPosition.z);
	}


	/// <summary>
	/// Places an anchor on the design rectangle and records it in its field. For 480x320:
	/// TOP_CENTER is at (24, 0), RIGHT_CENTER at (48, -16) and BOTTOM_RIGHT at (48, -32).
	/// </summary>
	protected virtual void PositionAnchor(Transform anchor, ScaleAlignment scaleAlignment)
	{
		switch (scaleAlignment)
		{
			case ScaleAlignment.TOP_LEFT:
				anchor.localPosition = new Vector3(0, 0);
				topLeft = anchor;
				break;

			case ScaleAlignment.TOP_CENTER:
				anchor.localPosition = new Vector3(dimensions.width / 20f, 0);
				topCenter = anchor;
				break;

			case ScaleAlignment.TOP_RIGHT:
				anchor.localPosition = new Vector3(dimensions.width / 10f, 0);
				topRight = anchor;
				break;

			case ScaleAlignment.RIGHT_CENTER:
				anchor.localPosition = new Vector3(dimensions.width / 10f, -dimensions.height / 20f);
				rightCenter = anchor;
				break;

			case ScaleAlignment.BOTTOM_RIGHT:
				anchor.localPosition = new Vector3(dimensions.width / 10f, -dimensions.height / 10f);
				bottomRight = anchor;
				break;

			case ScaleAlignment.BOTTOM_CENTER:
				anchor.localPosition = new Vector3(dimensions.width / 20f, -dimensions.height / 10f);
				bottomCenter = anchor;
				break;

			case ScaleAlignment.BOTTOM_LEFT:
				anchor.localPosition = new Vector3(0, -dimensions.height / 10f);
				bottomLeft = anchor;
				break;

			case ScaleAlignment.LEFT_CENTER:
				anchor.localPosition = new Vector3(0, -dimensions.height / 20f);
				leftCenter = anchor;
				break;

			case ScaleAlignment.CENTER:
				anchor.localPosition = new Vector3(dimensions.width / 20f, -dimensions.height / 20f);
				centerLoc = anchor;
				break;
		}
	}

	void Update()
	{
		int width = Screen.width;
		int height = Screen.height;

		// lastWidth and lastHeight start at 0, so the first frame after an anchor exists always
		// triggers a resize.
		if (anchorCount > 0 && (lastHeight != height || lastWidth != width))
		{
			lastHeight = height;
			lastWidth = width;
			UpdateProportions(width, height);
		}

	}

	public void ForceUpdate()
	{
		// Zeroing the remembered size makes the comparison in Update differ, which forces a resize
		// on this call.
		lastHeight = 0;
		lastWidth = 0;
		Update();
	}


	public void EditorUpdate()
	{
		originalDimensions = dimensions;
		UpdateProportions(dimensions.width, dimensions.height);
	}

	private void UpdateProportions(int w, int h)
	{
		// The scale that centre content uses is the average of the two axis factors, divided by
		// how far the aspect ratio drifted. Example: a 480x320 design (ratio 1.5) shown on 960x480
		// (ratio 2) gives factors 2 and 1.5, an average of 1.75 and aspectF 0.75, inverted to
		// 1.333, so scaleF is about 1.3125.
		float origAspectRatio = (float)originalDimensions.width / (float)originalDimensions.height;

		wFactor = ((float)w) / originalDimensions.width;
		hFactor = ((float)h) / originalDimensions.height;

		float scaleF = (wFactor + hFactor) / 2;

		float newRatio = (float)w / (float)h;
        float aspectF = origAspectRatio / newRatio;

		// The inversion keeps aspectF at 1 or above, so a mismatch in either direction only
		// shrinks scaleF.
		if (aspectF < 1)
		{
            aspectF = 1 / aspectF;
		}

        scaleF /= aspectF;

		// The camera centres on the rectangle whose top-left corner is the origin. For 960x640 it
		// sits at (48, -32) with orthographic size 32, which is half the height in units.
		cam.transform.localPosition = new Vector3(w / 20f, -h / 20f, cam.transform.localPosition.z);
		cam.orthographicSize = h / 20f;

		foreach (Camera c in extraCams)
		{
			c.transform.localPosition = new Vector3(w / 20f, -h / 20f, cam.transform.localPosition.z);
			c.orthographicSize = h / 20f;
		}


		UpdateHolders(w, h, scaleF, wFactor, hFactor);
	}

	protected virtual void UpdateHolders(int w, int h, float scaleF, float wFactor, float hFactor)
	{
		if (topLeft != null)
			topLeft.localPosition = new Vector3(0, 0);

		if (topCenter != null)
			topCenter.localPosition = new Vector3(w / 20f, 0);

		if (topRight != null)
			topRight.localPosition = new Vector3(w / 10f, 0);

		if (rightCenter != null)
			rightCenter.localPosition = new Vector3(w / 10f, -h / 20f);

		if (bottomRight != null)
			bottomRight.localPosition = new Vector3(w / 10f, -h / 10f);

		if (bottomCenter != null)
			bottomCenter.localPosition = new Vector3(w / 20f, -h / 10f);

		if (bottomLeft != null)
			bottomLeft.localPosition = new Vector3(0, -h / 10f);

		if (leftCenter != null)
			leftCenter.localPosition = new Vector3(0, -h / 20f);

		if (centerLoc != null)
			centerLoc.localPosition = new Vector3(w / 20f, -h / 20f);
		
		if (scaleChildren)
		{
			// Edge and corner anchors scale by the width factor alone. Only the centre anchor uses
			// the aspect-corrected scaleF.
			Vector3 scaleF3 = Vector3.one * scaleF;

			if (topLeft != null)
				topLeft.localScale = Vector3.one * wFactor;

			if (topCenter != null)
				topCenter.localScale = Vector3.one * wFactor;

			if (topRight != null)
				topRight.localScale = Vector3.one * wFactor;

			if (rightCenter != null)
				rightCenter.localScale = Vector3.one * wFactor;

			if (bottomRight != null)
				bottomRight.localScale = Vector3.one * wFactor;

			if (bottomCenter != null)
				bottomCenter.localScale = Vector3.one * wFactor;

			if (bottomLeft != null)
				bottomLeft.localScale = Vector3.one * wFactor;

			if (leftCenter != null)
				leftCenter.localScale = Vector3.one * wFactor;

			if (centerLoc != null)
				centerLoc.localScale = scaleF3;
		}
	}

	void OnDrawGizmos()
	{
		if (!cam)
			return;

		int width = dimensions.width;
		int height = dimensions.height;
		// Integer division gives a 48x32 box for a 480x320 design. The box is drawn half the
		// far-clip distance in front of the camera.
		Vector3 centerRect = new Vector3(width / 10, height / 10, cam.farClipPlane);
		Vector3 camPos = cam.transform.position;

		Gizmos.color = new Color(0.7f, 0.1f, 0.9f, 1);

		Gizmos.DrawWireCube(new Vector3(camPos.x, camPos.y, camPos.z + (0.5f * cam.farClipPlane)), centerRect);
	}
}
