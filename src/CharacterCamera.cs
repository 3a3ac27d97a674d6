/*
 * Turns this object to face the assigned character's transform every frame.
 */
using UnityEngine;

public class CharacterCamera : MonoBehaviour {

	public Character character;
	Camera cam;

	void Update()
	{
		transform.LookAt (character.transform);
	}

}
