/*
 * Sets up a tree's particle effect from the object's scale, shortly after the object starts.
 */
using System.Collections;
using UnityEngine;

public class TreeEffect : MonoBehaviour {
	ParticleSystem particles;
	
	void Awake(){
		particles = GetComponent<ParticleSystem>();
	}
	
	IEnumerator Start(){
		// After a 0.1 second wait, particle speed and size follow the object's x scale.
		yield return new WaitForSeconds(0.1f);
		particles.startSpeed = transform.lossyScale.x;
		particles.startSize = transform.lossyScale.x * 23f;
		particles.Play();
	}
}
