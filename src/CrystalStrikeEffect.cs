/*
 * Aims a particle effect from its own position at a target and stretches the particles by the
 * negated distance each frame. Init caches the child ParticleSystem and applies this once straight
 * away.
 */
using UnityEngine;

public class CrystalStrikeEffect : MonoBehaviour
{
    private Transform targetTransform;
    private ParticleSystem particleSystem;
    
    public void Init(Transform targetTransform)
    {
        this.targetTransform = targetTransform;

        particleSystem = GetComponentInChildren<ParticleSystem>();

        Update();
    }
	
	private void Update()
	{
		if (targetTransform == null) return;
		
		transform.LookAt(targetTransform);
		
		// E.g. a target 3 units away sets lengthScale to -3.
		float dist = Vector3.Distance(targetTransform.position, transform.position);
		(particleSystem.renderer as ParticleSystemRenderer).lengthScale = dist * -1f;
    }
}
