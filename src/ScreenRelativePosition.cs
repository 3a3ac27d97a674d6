/*
 * Pins an object to a screen position and anchor; the placement itself is done by
 * ScreenRelativeCamera, which Start asks to act at once only in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenRelativePosition : MonoBehaviour {
    public Vector3 screenPosition = new Vector3();

    public void Start() {
        if (Application.isPlaying) ScreenRelativeCamera.RepositionNow(this);
    }

    public enum Anchor {
        TOP_LEFT, TOP_CENTER, TOP_RIGHT, LEFT_CENTER, BOTTOM_LEFT,
        BOTTOM_CENTER, BOTTOM_RIGHT, RIGHT_CENTER, CENTER
    }

    public Anchor anchor = Anchor.TOP_LEFT;

    /// <summary>
    /// Falls back from the ScreenRelativeCamera's camera to Camera.current, then to the last
    /// orthographic camera in Camera.allCameras, and otherwise returns null.
    /// </summary>
    Camera GetCamera() {
        ScreenRelativeCamera screenCamera = FindObjectOfType(typeof(ScreenRelativeCamera)) as ScreenRelativeCamera;
        Camera screenSpaceCamera = screenCamera.camera;
        if (screenSpaceCamera == null) {
            screenSpaceCamera = Camera.current;
        }
        if (screenSpaceCamera == null) {
            foreach (Camera c in Camera.allCameras) {
                screenSpaceCamera = c.orthographic ? c : screenSpaceCamera;
            }
        }
        return screenSpaceCamera;
    }
}
