/*
 * In-place Fisher–Yates shuffle using a new System.Random each call.
 */
using System.Collections.Generic;

public static class ExtensionMethods
{
    public static void Shuffle<T>(this IList<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;

        while (n > 1)
        {
            n--;

            // k ranges over 0..n, so an element may stay where it is.
            int k = rng.Next(n + 1);
            T value = list[k];

            list[k] = list[n];
            list[n] = value;
        }
    }
}
