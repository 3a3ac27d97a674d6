/*
 * Plays its timed effect only when Init is called, because the override turns off play on enable.
 */
using UnityEngine;

public class CleanseEffect : RepeatThisTimed
{
    public void Init()
    {
        Do();
    }

    protected override void OnEnable()
    {
    }

    public static string GetEffectName()
    {
        return "CleanseEffect";
    }
}
