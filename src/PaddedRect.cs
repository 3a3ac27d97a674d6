/*
 * Describes a rectangle of width and height around its transform, with padding on each side. align
 * picks which point of the inner area sits on the transform. Each LateUpdate, and each gizmo pass
 * in the editor, runs the virtual UpdatePosition hook and then moves the four optional corner
 * helpers to the outer edges. OnSizeChanged fires whenever the inner size differs from the cached
 * size of the last check. Subclasses and other components drive layout by writing width, height
 * and the padding amounts.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PaddedRect : MonoBehaviour
{
    public enum Align { Center, TopLeft, BottomLeft, BottomRight, BottomCenter }

    public float width;
    public float height;
    /// <summary>
    /// These cache the inner size from the last check. They start at 0, so the first LateUpdate
    /// fires OnSizeChanged whenever the inner size is non-zero.
    /// </summary>
    private float _innerWidth;
    private float _innerHeight;
    public float leftAmount;
    public float topAmount;
    public float rightAmount;
    public float bottomAmount;
    public Align align;
    public GameObject topLeftHelper;
    public GameObject topRightHelper;
    public GameObject bottomLeftHelper;
    public GameObject bottomRightHelper;
    public event System.Action OnSizeChanged;

    public Color debugColor = Color.gray;
    /// <summary>
    /// When true, every rect draws its debug boxes all the time. When false, a rect draws them only
    /// while it is selected.
    /// </summary>
    static bool globalDebug = false;

    public float innerWidth
    {
        get
        {
            // For example, a width of 10 with left 1 and right 2 gives 7.
            return width - leftAmount - rightAmount;
        }
    }

    public float innerHeight
    {
        get
        {
            return height - topAmount - bottomAmount;
        }
    }

    public Vector3 top
    {
        get
        {
            return center + new Vector3(0, height * 0.5f, 0) + shift;
        }
    }

    public Vector3 bottom
    {
        get
        {
            return center + new Vector3(0, -height * 0.5f, 0) + shift;
        }
    }

    public Vector3 right
    {
        get
        {
            return center + new Vector3(width * 0.5f, 0, 0) + shift;
        }
    }

    public Vector3 left
    {
        get
        {
            return center + new Vector3(-width * 0.5f, 0, 0) + shift;
        }
    }

    /// <summary>
    /// Equal to minus half of (left - right) and half of (bottom - top). Adding it to center shifts
    /// the outer edges against the padding.
    /// </summary>
    public Vector3 shift
    {
        get
        {
            return center - innerCenter;
        }
    }

    /// <summary>
    /// Center and any other value fall through to the transform position. For example, TopLeft with
    /// an inner size of 4 by 2 at the origin gives (2, -1), which puts the inner area's top left
    /// corner on the transform.
    /// </summary>
    public Vector3 center
    {
        get
        {
            if (align == Align.TopLeft)
                return transform.position + new Vector3(innerWidth * 0.5f, -innerHeight * 0.5f, 0);
            if (align == Align.BottomLeft)
                return transform.position + new Vector3(innerWidth * 0.5f, innerHeight * 0.5f, 0);
            if (align == Align.BottomRight)
                return transform.position + new Vector3(-innerWidth * 0.5f, innerHeight * 0.5f, 0);
            if (align == Align.BottomCenter)
                return transform.position + new Vector3(0, innerHeight * 0.5f, 0);
            else
                return transform.position;
        }
    }

    public Vector3 innerCenter
    {
        get
        {
            // Extra padding on one side moves the inner centre away from it. For example, left 2
            // and right 0 moves x by +1.
            return center + new Vector3((leftAmount - rightAmount) * 0.5f, (bottomAmount - topAmount) * 0.5f, 0);
        }
    }

    void DrawDebug()
    {
        // debugColor defaults to gray with an alpha of 1, so the outer box draws at an alpha of
        // 0.1 and the inner box at 0.5.
        Gizmos.color = debugColor - new Color(0, 0, 0, .9f);
        Gizmos.DrawCube(center + shift, new Vector3(width, height, 0.1f));
        Gizmos.color = debugColor - new Color(0, 0, 0, .5f);
        Gizmos.DrawCube(innerCenter + shift, new Vector3(innerWidth, innerHeight, 0.05f));
        Debug.DrawLine(center, innerCenter, debugColor);
    }

    void LateUpdate()
    {
        if (enabled) 
        {
            UpdatePosition();
            UpdateHelperPositions();
            // Approximate comparison stops float noise from firing the event. The cache is updated
            // before the handlers run, so they see the new size.
            if (!FloatExtensions.Approximately(_innerWidth, innerWidth) || !FloatExtensions.Approximately(_innerHeight, innerHeight)) 
            {
                _innerHeight = innerHeight;
                _innerWidth = innerWidth;
                if (OnSizeChanged != null)
                {
                    OnSizeChanged();
                }
            }

        }
    }

    void OnDrawGizmosSelected()
    {
        if (!globalDebug)
            DrawDebug();
    }

    void OnDrawGizmos()
    {
        if (enabled)
        {
            // Positioning also runs here, so the rect and its helpers follow edits in the scene
            // view.
            UpdatePosition();
            UpdateHelperPositions();
        }
        if (globalDebug)
            DrawDebug();
    }

    protected void UpdateHelperPositions()
    {

        if (topLeftHelper != null)
        {
            // Helpers take x and y from the shifted outer edges and keep this transform's z.
            topLeftHelper.transform.position = new Vector3(left.x, top.y, transform.position.z);
        }
        if (topRightHelper != null)
        {
            topRightHelper.transform.position = new Vector3(right.x, top.y, transform.position.z);
        }
        if (bottomLeftHelper != null)
        {
            bottomLeftHelper.transform.position = new Vector3(left.x, bottom.y, transform.position.z);
        }
        if (bottomRightHelper != null)
        {
            bottomRightHelper.transform.position = new Vector3(right.x, bottom.y, transform.position.z);
        }

    }

    public virtual void UpdatePosition()
    {
    }
}
