/*
 * Spins the object about its local up axis at 200 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class StunnedIndicator : MonoBehaviour
{
	void Update()
	{
		transform.Rotate(Vector3.up, 200 * Time.deltaTime);
	}
}
