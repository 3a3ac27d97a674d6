/*
 * Init scales each emitter's start size to range/3, e.g. 4.5 gives 1.5, then plays. The empty
 * OnEnable stops it playing when enabled.
 */
using UnityEngine;

public class FireStrike : RepeatThisTimed
{
    public void Init(float range)
    {
        foreach (var pe in targetParticleEmitters)
        {
            pe.startSize = range / 3f;
        }

        Do();
    }

    protected override void OnEnable()
    {
    }

    public static string GetThrowDownName()
    {
        return "FireStrikeThrowDown";
    }

    public static string GetEffectName()
    {
        return "FireStrikeExplosion";
    }
}
