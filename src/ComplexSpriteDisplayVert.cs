/*
 * Draws a wire sphere gizmo of radius 0.05 at the object's position.
 */
using UnityEngine;

public class ComplexSpriteDisplayVert : MonoBehaviour {

	void OnDrawGizmos () {
		Gizmos.DrawWireSphere(transform.position, 0.05f);
	}
}
