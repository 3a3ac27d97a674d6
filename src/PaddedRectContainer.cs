/*
 * Each frame copies the parent's position, and its negated inner width and height, into this rect.
 */
using UnityEngine;

public class PaddedRectContainer : PaddedRect
{
    public PaddedRect parent;

    void LateUpdate()
    {
        if (parent == null)
        {
            return;
        }
        transform.position = parent.transform.position;
        width = -parent.innerWidth;
        height = -parent.innerHeight;
    }
}
