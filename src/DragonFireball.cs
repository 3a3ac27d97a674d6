/*
 * Holds a reference to a particle system for a fireball and has no behaviour of its own.
 */
using UnityEngine;

public class DragonFireball : MonoBehaviour
{
	public ParticleSystem particles;

}
