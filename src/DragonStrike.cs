/*
 * Init sets each emitter's start size to range divided by three, e.g. 9 gives 3, then plays. The
 * empty OnEnable stops it playing when enabled.
 */
using UnityEngine;

public class DragonStrike : RepeatThisTimed
{
    public void Init(float range)
    {
        foreach (var pe in targetParticleEmitters)
        {
            pe.startSize = range/3f;
        }

        Do();
    }

    protected override void OnEnable()
    {
    }

    public static string GetThrowDownName()
    {
        return "DragonStrikeThrowDown";
    }

    public static string GetEffectName()
    {
        return "DragonStrikeExplosion";
    }
}
