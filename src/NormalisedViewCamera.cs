/*
 * Fits this camera's viewport to a rectangle given by two corner offsets from a parent camera.
 * Anchor transforms can replace the offsets each frame. The viewport rect is measured in the
 * parent's viewport space, and the orthographic size is scaled to keep the parent's world units
 * per pixel. With lockPosition set, the transform is centred between the corners at the parent's
 * depth.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class NormalisedViewCamera : MonoBehaviour
{
    public Camera parentCamera;
    public Vector3 topLeft;
    public Vector3 bottomRight;
    public Transform topLeftAnchor;
    public Transform bottomRightAnchor;
    private Rect bounds = new Rect(0, 0, 1, 1);
    public bool lockPosition = true;

    /// <summary>
    /// Each corner is the parent's position plus an offset rotated into the parent's orientation.
    /// The mixed corners take x from one offset and y and z from the other.
    /// </summary>
    public Vector3 tl
    {
        get
        {
            return parentCamera.transform.position + parentCamera.transform.TransformDirection(topLeft);
        }
    }

    public Vector3 tr
    {
        get
        {
            return parentCamera.transform.position + parentCamera.transform.TransformDirection(new Vector3(bottomRight.x, topLeft.y, topLeft.z));
        }
    }

    public Vector3 br
    {
        get
        {
            return parentCamera.transform.position + parentCamera.transform.TransformDirection(bottomRight);
        }
    }

    public Vector3 bl
    {
        get
        {
            return parentCamera.transform.position + parentCamera.transform.TransformDirection(new Vector3(topLeft.x, bottomRight.y, bottomRight.z));
        }
    }

    void LateUpdate()
    {
        if (topLeftAnchor != null)
        {
            // Anchors overwrite the stored offsets, so inspector values only hold while no anchor
            // is assigned.
            topLeft = topLeftAnchor.position - parentCamera.transform.position;

        }
        if (bottomRightAnchor != null)
        {
            bottomRight = bottomRightAnchor.position - parentCamera.transform.position;
        }

        if (lockPosition)
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        // For example, bl at viewport (0.25, 0.25) and tr at (0.75, 0.75) give a rect of (0.25,
        // 0.25, 0.5, 0.5).
        bounds.x = parentCamera.WorldToViewportPoint(bl).x;
        bounds.y = parentCamera.WorldToViewportPoint(bl).y;
        bounds.width = parentCamera.WorldToViewportPoint(tr).x - bounds.x;
        bounds.height = parentCamera.WorldToViewportPoint(tr).y - bounds.y;
        camera.rect = bounds;

        // A viewport at half the screen height gets half the parent's size, so both cameras show
        // the same world units per pixel.
        camera.orthographicSize = parentCamera.orthographicSize * camera.rect.height;

        if (lockPosition)
        {
            // Subtracting the offset from the midpoint of tl and br leaves the position exactly at
            // that midpoint. z is then set to the parent's z.
            transform.position -= (transform.position - (tl + (br - tl) * 0.5f));
            transform.position = new Vector3(transform.position.x, transform.position.y, parentCamera.transform.position.z);
        }
    }

    void OnDrawGizmosSelected()
    {
        // Drawing gizmos writes z = 1 into both stored offsets, which changes the corner positions
        // used at runtime.
        topLeft = new Vector3(topLeft.x, topLeft.y, 1);
        bottomRight = new Vector3(bottomRight.x, bottomRight.y, 1);
        Gizmos.DrawWireSphere(tl, .1f);
        Gizmos.DrawWireSphere(br, .1f);
        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(tr, br);
        Gizmos.DrawLine(br, bl);
        Gizmos.DrawLine(bl, tl);
    }

}
