/*
 * Holds preview settings for one object: scale, rotation, offset and field of view, each with a
 * default.
 */
using UnityEngine;

public class PlaceablePreview : MonoBehaviour
{
	public float hexScale = 1f;
	public float hexRotation = 30;
	public Vector3 hexOffset = Vector3.zero;
	public float fieldOfView = 90;
}
