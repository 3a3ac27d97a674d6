/*
 * Slides the shared material's main texture sideways by 0.1 per second.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
		renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(Time.time / 10, 0));
	}
}
