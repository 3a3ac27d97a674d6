/*
 * Lets any float call Mathf.Approximately as a method, as in delay.Approximately(0f).
 */
using UnityEngine;

public static class FloatExtensions {

    public static bool Approximately(this float a, float b)
    {
        return Mathf.Approximately(a, b);
    }
}
