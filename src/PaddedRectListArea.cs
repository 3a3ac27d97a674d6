/*
 * Places child rects left to right from the top left inner corner of the parent and wraps to a new
 * row when a row overflows. It can also grow the parent's height to fit all rows.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PaddedRectListArea : MonoBehaviour
{
    public PaddedRect parent;
    public List<PaddedRect> children;
    public bool dynamicHeight;

    void LateUpdate()
    {
        // Disabling the children stops their own PaddedRect LateUpdate from running, so this
        // layout is the only one that positions them.
        foreach (PaddedRect ch in children)
        {
            ch.enabled = false;
        }
        float curx = 0.0f;
        float cury = 0.0f;
        float maxHeight = 0.0f;
        foreach (PaddedRect ch in children)
        {
            // Each child is centred at the running offset, measured from the parent's left edge
            // plus leftAmount and its top edge minus topAmount.
            ch.transform.position = new Vector3(parent.left.x + parent.leftAmount, parent.top.y - parent.topAmount, ch.transform.position.z) + new Vector3(curx + ch.width * 0.5f, cury - ch.height * 0.5f, 0);
            curx += ch.width;

            // For example, with an inner width of 10 and children 4 wide, the third child gives
            // curx = 12. It moves down by the tallest height in the row, and curx restarts at 4.
            if (curx > parent.innerWidth)
            {
                curx = 0f;
                cury -= maxHeight;
                maxHeight = 0.0f;
                ch.transform.position = new Vector3(parent.left.x + parent.leftAmount, parent.top.y - parent.topAmount, ch.transform.position.z) + new Vector3(curx + ch.width * 0.5f, cury - ch.height * 0.5f, 0);
                curx = ch.width;
            }
            maxHeight = Mathf.Max(maxHeight, ch.height);
        }

        if (dynamicHeight)
        {
            // cury is negative, so the height adds up the earlier rows, the last row's height and
            // the vertical padding.
            parent.height = maxHeight - cury + parent.topAmount + parent.bottomAmount;
        }
    }
}
