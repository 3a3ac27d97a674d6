/*
 * Init caps each emitter's particle count at a quarter of the health amount, truncated, then
 * plays. E.g. 50 gives 12, and anything under 4 gives 0.
 */
using UnityEngine;

public class HealthReplenish : RepeatThisTimed
{
    public void Init(float healthAmount)
    {
        foreach (var pe in targetParticleEmitters)
        {
            pe.maxParticles = (int) (healthAmount/4);
        }

        Do();
    }

    protected override void OnEnable()
    {
    }

    public static string GetEffectName()
    {
        return "HealthReplenishEffect";
    }
}
