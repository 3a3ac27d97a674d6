/*
 * Converts between Unity colors and six-digit RRGGBB hex strings: writing drops alpha, and reading
 * makes the color fully opaque.
 */
using UnityEngine;
using System;

public static class ColorExtensions 
{
    public static string ToHex (this Color color)
    {
        var col32 = (Color32)color;
        return col32.r.ToString("X2") + col32.g.ToString("X2") + col32.b.ToString("X2");
    }

    public static Color FromHex (this string hex)
    {
        // Reads the first six characters as red, green and blue pairs, so a leading '#' must be
        // removed first; shorter input throws.
        var r = Byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        var g = Byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        var b = Byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }
}
