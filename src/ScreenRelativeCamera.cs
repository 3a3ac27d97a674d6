/*
 * Fits an orthographic camera to a design area of ratioX by ratioY units scaled by
 * defaultOrthographicSize. It records in static fields how many world units the real view gains or
 * loses per side compared with that design. ScreenRelativePosition objects call RepositionNow in
 * Start to shift toward their anchor edge by those amounts. At play time Awake resizes the camera;
 * in the editor Update recomputes the stats without resizing. The statics hold the last values
 * computed by any instance.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ScreenRelativeCamera : MonoBehaviour {
    public float _defaultWidth;
    public float _defaultHeight;

    public float newDirtyWidth;
    public float newDirtyHeight;

    public float newHeight;
    public float newWidth;
    public float ratioX = 3.0f;
    public float ratioY = 2.0f;

    public float defaultOrthographicSize = 6.666f;
    public bool scaleCamera = true;

    /// <summary>
    /// Half the difference between design width and actual visible width; negative when the view is
    /// wider than the design.
    /// </summary>
    public static float lostWorldUnitsWidth;
    public static float lostWorldUnitsHeight;

    /// <summary>
    /// Adds the offset again on every call, so it must run once per object. With a design width of
    /// 20 and a view 24 wide, lostWorldUnitsWidth is -2, and a TOP_LEFT target moves 2 units left,
    /// keeping its distance from the visible left edge.
    /// </summary>
    public static void RepositionNow(ScreenRelativePosition target) {
        if (target.anchor == ScreenRelativePosition.Anchor.TOP_LEFT) {
            target.transform.position = target.transform.position +
                new Vector3(lostWorldUnitsWidth, -lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.TOP_CENTER) {
            target.transform.position = target.transform.position +
                new Vector3(0, -lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.TOP_RIGHT) {
            target.transform.position = target.transform.position +
                new Vector3(-lostWorldUnitsWidth, -lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.RIGHT_CENTER) {
            target.transform.position = target.transform.position +
                new Vector3(-lostWorldUnitsWidth, 0, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.BOTTOM_RIGHT) {
            target.transform.position = target.transform.position +
                new Vector3(-lostWorldUnitsWidth, lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.BOTTOM_CENTER) {
            target.transform.position = target.transform.position +
                new Vector3(0, lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.BOTTOM_LEFT) {
            target.transform.position = target.transform.position +
                new Vector3(lostWorldUnitsWidth, lostWorldUnitsHeight, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.LEFT_CENTER) {
            target.transform.position = target.transform.position +
                new Vector3(lostWorldUnitsWidth, 0, 0);
        } else if (target.anchor == ScreenRelativePosition.Anchor.CENTER) {
            // do nothing
        }
    }

    public void Awake() {
        UpdateStats(Application.isPlaying);
        // A view narrower than the design by more than 0.1 units forces camera scaling on and
        // recomputes.
        if (newWidth < _defaultWidth - 0.1f && Application.isPlaying)
        {
            this.scaleCamera = true;
            UpdateStats(Application.isPlaying);
        }
    }
    void Start() {
    }

    public void Update() {
        if (!Application.isPlaying) UpdateStats(false);
    }

    private void UpdateStats(bool runTime) {
        // With the defaults, the design area is 6.666 × 2 = 13.332 high and 6.666 × 3 = 19.998
        // wide.
        _defaultHeight = defaultOrthographicSize * ratioY;
        _defaultWidth = defaultOrthographicSize * ratioX;

        if (scaleCamera && runTime) {
            float myRatio = ratioX / ratioY;
            float screenRatio = camera.pixelWidth / camera.pixelHeight;
            float scaleOrtho = screenRatio / myRatio;
            // Sets the size to default × (2 − scaleOrtho). A screen ratio equal to ratioX / ratioY
            // gives scaleOrtho 1 and keeps the default size; a narrower screen lowers scaleOrtho
            // and raises the size.
            camera.orthographicSize = defaultOrthographicSize + (defaultOrthographicSize - (defaultOrthographicSize * scaleOrtho));

        }

        newWidth = camera.orthographicSize * (camera.pixelWidth / camera.pixelHeight * ratioY);
        newHeight = newWidth * (1 / ratioX) * 2;

        // World units per pixel, so newDirtyHeight equals twice orthographicSize and newDirtyWidth
        // is that height scaled by the pixel aspect.
        float relativePix = camera.orthographicSize * 2 / camera.pixelHeight;
        newDirtyWidth = relativePix * camera.pixelWidth;
        newDirtyHeight = relativePix * camera.pixelHeight;

        lostWorldUnitsWidth = (_defaultWidth - newDirtyWidth) * 0.5f;
        lostWorldUnitsHeight = (_defaultHeight - newDirtyHeight) * 0.5f;
    }

    /// <summary>
    /// In the editor, red is the design area, green the newWidth by newHeight area and blue the
    /// actual visible area.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = new Color(1, 0, 0, 0.3f);
        Gizmos.DrawCube(transform.position, new Vector3(_defaultWidth, _defaultHeight, 1));
        Gizmos.color = new Color(0, 1, 0, 0.3f);
        Gizmos.DrawCube(transform.position, new Vector3(newWidth, newHeight, 1));
        Gizmos.color = new Color(0, 0, 1, 0.1f);
        Gizmos.DrawCube(transform.position, new Vector3(newDirtyWidth, newDirtyHeight, 1));
    }
}
