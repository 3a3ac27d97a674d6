using UnityEngine;

public class Rotate : MonoBehaviour

{
	public Vector3 rotation = new Vector3 (0f, 0f, 0.1f);
	public float speed = 0.2f;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// Turns speed degrees per frame about the world axis, so the rate depends on frame rate.
		transform.Rotate (rotation, speed, Space.World);
	}
}
