/*
 * Wraps one finger's Touch as an IInput keyed by fingerId. Touch is a struct copied at
 * construction, so the position stays stale until SetTouch stores a newer frame's copy.
 */
using UnityEngine;

public class TouchInput : BaseInput {
    private Touch touch;

    public TouchInput(Touch touch, CameraInputHandler camera) : base(touch.position, camera) {
        this.touch = touch;
    }

    public void SetTouch(Touch newTouch) {
        this.touch = newTouch;
    }

    public override int getId() {
        return touch.fingerId;
    }

    public override Vector2 GetPosition() {
        return touch.position;
    }
}
