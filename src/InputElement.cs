/*
 * Forwards the down, move, out, up and cancel calls that a CameraInputHandler makes to subscribers
 * of the inputAction event, tagged with an InputAction value. Delivery is gated by isAlive, which
 * follows the component's enabled state unless ManualToggle overrides it, and OnDestroy drops
 * every subscriber. The alias names share the underlying values, so a handler comparing against UP
 * also matches CLICK or TAP.
 */
using UnityEngine;

/// <summary>
/// This is the basic up-down-move-out mechanic.
/// It sends all IInput events being detected to the others.
/// </summary>
public class InputElement : MonoBehaviour {
    public enum InputAction {
        UP,
        DOWN,
        MOVE,
        OUT,
        CANCELLED,
        // The names other screens wait for: a press is the touch going down, a click or release its coming up.
        PRESS = DOWN, PRESSED = DOWN, TOUCHES_BEGAN = DOWN, DO_DOWN = DOWN,
        CLICK = UP, click = UP, CLICKED = UP, RELEASE = UP, Release = UP, LEFT_UP = UP, MOUSE_UP = UP,
        TAP = UP, DOWN_AND_UP = UP, Select = UP, SELECT = UP, TRIGGERED = UP, TOUCHES_ENDED = UP
    }

    public delegate void OnInputAction(InputElement element, InputAction action, IInput input);

    public event OnInputAction inputAction;

    /// <summary>
    /// When true, a tracked press is dropped from the handler's list once the pointer moves off
    /// this element; when false, the element keeps getting moves until release.
    /// </summary>
    public bool removeOnOut = true;
    private bool isAlive = true;

    private void OnEnable() {
        isAlive = true;
    }
    private void OnDisable() {
        isAlive = false;
    }
    /// <summary>
    /// Overrides isAlive until the next enable or disable resets it.
    /// </summary>
    public void ManualToggle(bool isOn) {
        this.isAlive = isOn;
    }

    protected virtual void OnDestroy() {
        inputAction = null;
    }

    public virtual void OnNewInput(IInput input) {
        SendAction(InputAction.DOWN, input);
    }

    public virtual void OnCancelInput(IInput input) {
        SendAction(InputAction.CANCELLED, input);
    }

    public virtual void OnInputUp(IInput input) {
        SendAction(InputAction.UP, input);
    }

    public virtual void OnInputMoveOut(IInput input) {
        SendAction(InputAction.OUT, input);
    }

    public virtual void OnInputMove(IInput input) {
        SendAction(InputAction.MOVE, input);
    }

    /// <summary>
    /// Nothing is sent while isAlive is false, and the event is skipped when it has no subscribers.
    /// </summary>
    private void SendAction(InputAction action, IInput input) {
        if (!isAlive) return;
        if (inputAction != null) inputAction(this, action, input);
    }

    [ContextMenu("Match Box Collider Size")]
    public void MatchBoxCollider() {
        MatchBoxCollider(0.0f);
    }

    /// <summary>
    /// Sizes this object's BoxCollider from QuadData.Bounds with the given padding, turning any
    /// infinite size component into 0. Does nothing without a BoxCollider.
    /// </summary>
    public void MatchBoxCollider(float padding) {
        BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
        if (boxCollider == null) return;

        Vector3 bottomLeft, upperRight;
        QuadData.Bounds(this.transform, out upperRight, out bottomLeft, padding);

        upperRight = new Vector3(
            (float.IsInfinity(upperRight.x) ? 0.0f : upperRight.x),
            (float.IsInfinity(upperRight.y) ? 0.0f : upperRight.y),
            (float.IsInfinity(upperRight.z) ? 0.0f : upperRight.z));

        boxCollider.size = upperRight;
        boxCollider.center = bottomLeft;
    }
}
