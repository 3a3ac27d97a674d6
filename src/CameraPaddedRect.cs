/*
 * Sizes a PaddedRect to the visible area of this orthographic camera in world units. When the view
 * is narrower than minWidth, it raises the orthographic size. When the view is larger than
 * maxWidth or maxHeight, it pads both sides equally.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraPaddedRect : PaddedRect 
{
    public float minWidth;
    public float minHeight;
    public float maxWidth = float.MaxValue;
    public float maxHeight = float.MaxValue;
    public float orthgraphicSize;

    /// <summary>
    /// Orthographic size is half the view height in world units, so a size of 5 on a 1000 pixel
    /// tall screen gives 0.01 units per pixel.
    /// </summary>
    public float worldUnitsPerScreenPixel
    {
        get
        {
            return camera.orthographicSize * 2f / camera.pixelHeight;
        }
    }

    public float cameraWidth
    {
        get
        {
            return worldUnitsPerScreenPixel * camera.pixelWidth;
        }
    }

    public float cameraHeight
    {
        get
        {
            return worldUnitsPerScreenPixel * camera.pixelHeight;
        }
    }

    void LateUpdate()
    {
        if (cameraWidth < minWidth && orthgraphicSize > 0.1f)
        {
            // p is negative here, so the size grows from the stored orthgraphicSize, not from the
            // current one. For example, a width of 8 with a minWidth of 10 gives p = -0.25 and a
            // size of 1.25 times orthgraphicSize.
            float p = (cameraWidth - minWidth) / cameraWidth;
            camera.orthographicSize = orthgraphicSize - (orthgraphicSize * p);
        }
        // width ends as the negated camera width plus the total padding, so the base innerWidth
        // works out to -cameraWidth.
        width = -cameraWidth;
        height = -cameraHeight;
        leftAmount = rightAmount = cameraWidth > maxWidth ? (cameraWidth - maxWidth) * 0.5f : 0f;
        bottomAmount = topAmount = cameraHeight > maxHeight ? (cameraHeight - maxHeight) * 0.5f : 0f;
        width += leftAmount + rightAmount;
        height += bottomAmount + topAmount;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        Gizmos.DrawWireCube(transform.position, new Vector3(width, height, .1f));
    }
}
