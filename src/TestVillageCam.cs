/*
 * Moves the camera every frame: the Horizontal and Vertical axes pan it in world space at 20 units
 * per second, and the scroll wheel pushes it along its forward direction.
 */
using UnityEngine;

public class TestVillageCam : MonoBehaviour {
	
	private float targetZoom;
	private float zoomRate;
	private float zoom;
	private float maxZoom = 20f;
	
	void Start () {
	
	}
	
	void Update () {
		float sMove = Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime;
		targetZoom += sMove;
		targetZoom += zoomRate;
			
		if(targetZoom < 0f) {
			targetZoom = 0f;
		} else if(targetZoom > maxZoom)
			targetZoom = maxZoom;
			
		zoom -= (zoom - targetZoom) / 10f;
		zoom *= 0.95f;
				
		float cmSpeed = 20f;
				
		transform.Translate(new Vector3(-Input.GetAxis("Horizontal") * Time.deltaTime * cmSpeed, 0, -Input.GetAxis("Vertical") * Time.deltaTime * cmSpeed), Space.World);
		// The scroll value is already scaled by deltaTime, so it is multiplied by 100 to give a
		// visible push.
		transform.Translate(transform.forward * (sMove * 100), Space.World);
	}
}
