/*
 * Init sets every emitter's start size to a third of range, e.g. 6 gives 2, then plays. Enabling
 * alone plays nothing, and the static methods return fixed name strings.
 */
using UnityEngine;

public class Discombobulate : RepeatThisTimed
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

    public static string GetEffectName()
    {
        return "DiscombobulateExplosion";
    }

    public static string GetThrowDownName()
    {
        return "DiscombobulateThrowDown";
    }

    public static string GetIndicatorName()
    {
        return "DiscombobulatedIndicator";
    }
}
