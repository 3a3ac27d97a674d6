/*
 * Serializable pair of integer width and height values with public fields.
 */
using System;

[Serializable]
public class Dimensions
{
    public Dimensions(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int width;
    public int height;
}
