/*
 * Implements UpdatePosition to move this rect against neighbour rects. A single lock on an axis
 * slides this rect until its edge touches the neighbour's facing edge. A lock on both sides
 * centres it in the gap, and can first resize it to fill the gap. The x and y offsets are added up
 * and written once.
 */
using UnityEngine;

public class PaddedRectPositioned : PaddedRect
{
    public PaddedRect leftLock;
    public PaddedRect rightLock;
    public PaddedRect topLock;
    public PaddedRect bottomLock;
    public bool scaleToFitHeight;
    public bool scaleToFitWidth;
    

    public override void UpdatePosition()
    {
        Vector3 p = transform.position;

        if (leftLock != null && rightLock != null)
        {
            if (scaleToFitWidth)
                width = Mathf.Abs(rightLock.left.x - leftLock.right.x);

            // Averaging both required moves centres the rect. For example, moves of +2 and -4 give
            // -1.
            p += (new Vector3(leftLock.right.x - left.x, 0, 0) + new Vector3(rightLock.left.x - right.x, 0, 0)) * 0.5f;
        }
        else
        {
            if (leftLock != null)
            {
                p += new Vector3(leftLock.right.x - left.x, 0, 0);
            }

            if (rightLock != null)
            {
                p += new Vector3(rightLock.left.x - right.x, 0, 0);
            }
        }

        if (topLock != null && bottomLock != null)
        {
            if (scaleToFitHeight)
                height = Mathf.Abs(topLock.bottom.y - bottomLock.top.y);

            p += (new Vector3(0, topLock.bottom.y - top.y, 0) + new Vector3(0, bottomLock.top.y - bottom.y, 0)) * 0.5f;
        }
        else
        {
            if (topLock != null)
            {
                p += new Vector3(0, topLock.bottom.y - top.y, 0);
            }

            if (bottomLock != null)
            {
                p += new Vector3(0, bottomLock.top.y - bottom.y, 0);
            }
        }

        
        // Both axes read edges from the starting position, because the transform is only written
        // here.
        transform.position = p;
    }

}
