/*
 * Keeps a particle effect on a moving source and aims it at a target. Init caches the child
 * ParticleSystem and runs Update once, so placement is right at once rather than only from the
 * next frame.
 */
using UnityEngine;

public class BoltTurretStrikeEffect : MonoBehaviour
{
    private Transform sourceTransform;
    private Transform targetTransform;
    private ParticleSystem particleSystem;

    public RepeatThisTimed repeater;
    
    public void Init(Transform sourceTransform, Transform targetTransform)
    {
        this.sourceTransform = sourceTransform;
        this.targetTransform = targetTransform;

        particleSystem = GetComponentInChildren<ParticleSystem>();

        Update();
    }
	
	private void Update()
	{
        // Stops early when the source is gone, leaving the effect where it last was.
        if (sourceTransform == null) return;

        transform.position = sourceTransform.position;
		
		if (targetTransform == null) return;
		
		transform.LookAt(targetTransform);
		
		// The renderer's lengthScale is set to the negated distance, e.g. a target 4 units away
		// gives -4.
		float dist = Vector3.Distance(targetTransform.position, transform.position);
		(particleSystem.renderer as ParticleSystemRenderer).lengthScale = dist * -1f;
    }
}
