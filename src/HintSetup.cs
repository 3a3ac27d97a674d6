/*
 * Plain data holder that groups the arguments HintArrow.InitCo takes.
 */
using UnityEngine;

public class HintSetup {
	public InputElement inputElement;
	public float delay;
	public Transform targetTransform;
	public HintArrow.Rotation rotation;
	public Vector3 offset;
	public Vector3 targetOffset;
	public Vector3 scale;
}
