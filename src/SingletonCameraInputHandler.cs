/*
 * Keeps one handler in the static instance. A newcomer destroys and replaces the existing one when
 * removePrevious is true, or destroys itself when it is false. The static enabled flag is applied
 * to whichever handler holds the slot.
 */
using UnityEngine;

public class SingletonCameraInputHandler : CameraInputHandler {
    private static bool mouseEnabled = true;
    public static SingletonCameraInputHandler instance;
    public bool removePrevious = true;

    public static bool isEnabled() {
        return mouseEnabled;
    }

    /// <summary>
    /// Stored for future instances and applied to the current one, if any.
    /// </summary>
    public static void SetEnabled(bool on) {
        mouseEnabled = on;
        if (instance) {
            instance.enabled = isEnabled();
        }
    }

    protected override void Awake() {
        base.Awake();
        if (SingletonCameraInputHandler.instance != null && removePrevious == false) {
            Destroy(gameObject);
        } else {
            if (SingletonCameraInputHandler.instance != null) {
                Destroy(SingletonCameraInputHandler.instance.gameObject);
            }

            SingletonCameraInputHandler.instance = this;
            enabled = isEnabled();
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Only the current holder clears the slot, so a handler destroyed during a replacement
        // leaves the newcomer in place.
        if (SingletonCameraInputHandler.instance == this) {
            SingletonCameraInputHandler.instance = null;
        }
    }
}
