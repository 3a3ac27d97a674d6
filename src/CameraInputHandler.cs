/*
 * Turns per-frame touch and mouse state into down, move and up calls on the InputElement
 * components hit by rays from this camera. Each live input is a key in inputList, mapped to the
 * elements that took its press. A press ray-casts and fills that list, a move re-casts and sends
 * either move or out, and a release notifies the list and drops the input. The handler is itself
 * an InputElement, so its own listeners also hear each press, move and release. RunLateUpdate
 * handles touches each frame unless the camera or clicks are off, or a cancel was requested for
 * that frame.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraInputHandler : InputElement {
    public bool singleTouchMode;
    public Collider mask;
    public string layerMask = "GUI";
    public bool rayCastAll = true;
    public bool isClickEnabled = true;
    public string[] tags;

    /// <summary>
    /// Each tracked input is a key from its press until its release or ClearInputs. Its value is
    /// the elements that took the press, minus any dropped on move-out.
    /// </summary>
    private Dictionary<IInput, LinkedList<InputElement>> inputList = new Dictionary<IInput, LinkedList<InputElement>>();
    /// <summary>
    /// Set by CancelInputs and consumed by the next RunLateUpdate, which then skips one frame of
    /// handling; inputs already tracked stay in inputList.
    /// </summary>
    private bool isFrameCancelled;

    private bool hasAllocatedDefaultCameraSettings;

    /// <summary>
    /// World units per screen pixel for an orthographic camera, since the visible height is twice
    /// orthographicSize: a size of 5 over 1000 pixels gives 0.01.
    /// </summary>
    public float pixelToWorldUnits {
        get { return camera.orthographicSize * 2 / camera.pixelHeight; }
    }

    protected virtual void Awake() {
    }

    protected virtual void Start() {
    }

    public void PauseRendering(bool paused) {
        if (!hasAllocatedDefaultCameraSettings) {
            hasAllocatedDefaultCameraSettings = true;
        }
        camera.enabled = !paused;
    }

    public bool HasTag(string tag) {
        foreach (var t in tags) {
            if (t == tag) return true;
        }
        return false;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public void CancelInputs() {
        isFrameCancelled = true;
    }

    /// <summary>
    /// Sends a cancel to every element tracked for every input, then forgets all inputs; the
    /// handler's own listeners get no cancel.
    /// </summary>
    public void ClearInputs() {
        foreach (var input in inputList.Keys) {
            var elements = inputList[input];
            foreach (var element in elements) {
                element.OnCancelInput(input);
            }
        }

        inputList.Clear();
    }

    /// <summary>
    /// A Began touch that InputDown refuses is never registered, so its later Moved and Ended
    /// phases find no input and are skipped. Stationary touches reach only the Update below.
    /// </summary>
    public virtual void HandleTouches() {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch newTouch = Input.GetTouch(i);
            if (newTouch.phase == TouchPhase.Began) {
                TouchInput input = new TouchInput(newTouch, this);
                InputDown(input);
            } else if (newTouch.phase == TouchPhase.Moved) {
                // TouchInput holds a copy of the Touch struct, so it is refreshed before the move
                // is processed.
                TouchInput input = GetInputById(newTouch.fingerId) as TouchInput;
                if (input != null) {
                    input.SetTouch(newTouch);
                    InputMove(input);
                }
            } else if (newTouch.phase == TouchPhase.Canceled || newTouch.phase == TouchPhase.Ended) {
                TouchInput input = GetInputById(newTouch.fingerId) as TouchInput;
                if (input != null) {
                    input.SetTouch(newTouch);
                    InputUp(input);
                }
            }

            // Update all inputs that aren't done to calculate dpi
            TouchInput input2 = GetInputById(newTouch.fingerId) as TouchInput;
            // The input is looked up again after phase handling, so one just ended by InputUp is
            // no longer found and gets no Update.
            if (input2 != null) {
                input2.Update();
            }
        }
    }

    /// <summary>
    /// Tracks the left button as input id 0: a press creates it and a release ends it. Every other
    /// frame while it is tracked counts as a move, even if the pointer did not change.
    /// </summary>
    public virtual void HandleMouse() {
        if (Input.GetMouseButtonDown(0)) {
            IInput input = new MouseInput(0, this);
            InputDown(input);
        } else if (Input.GetMouseButtonUp(0)) {
            IInput input = GetInputById(0);
            if (input != null) {
                InputUp(input);
            }
        } else {
            IInput input = GetInputById(0);
            if (input != null) {
                InputMove(input);
            }
        }

        IInput input2 = GetInputById(0);
        if (input2 != null) {
            input2.Update();
        }
    }

    /// <summary>
    /// Uses the rayCastAll setting; InputMove calls the three-argument form with true instead.
    /// </summary>
    private void CastRay(IInput input, ref LinkedList<InputElement> hitElements) {
        CastRay(input, ref hitElements, rayCastAll);
    }

    /// <summary>
    /// Appends the InputElement on each collider that the ray hits on the layer named by layerMask;
    /// colliders without one are skipped. When mask is set, the ray must first hit that collider or
    /// nothing is added. With all false, only the nearest hit counts.
    /// </summary>
    private void CastRay(IInput input, ref LinkedList<InputElement> hitElements, bool all) {
        Ray ray = camera.ScreenPointToRay(input.GetPosition());
        if (mask != null) {
            // If we have a mask, cast it and see if we're ok with the distance
            var hit = new RaycastHit();
            if (!mask.Raycast(ray, out hit, float.MaxValue)) {
                return;
            }
        }
        if (all) {
            // 1 << layer turns the layer index into a single-bit mask, so only that one layer is
            // tested.
            RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer(layerMask));
            foreach (var hit in hits) {
                var element = hit.collider.GetComponent<InputElement>();
                if (element != null) {
                    hitElements.AddLast(element);
                }
            }
        } else {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(layerMask))) {
                var element = hit.collider.GetComponent<InputElement>();
                if (element != null) {
                    hitElements.AddLast(element);
                }
            }
        }
    }

    private void InputDown(IInput input) {
        if (!enabled) {
            return;
        }
        // In single touch mode a new press is ignored while any input is still tracked.
        if (singleTouchMode && inputList.Count >= 1) {
            return;
        }
        // An input already in the list keeps its elements, and the Contains check below stops an
        // element from receiving a second press.
        LinkedList<InputElement> elements = inputList.ContainsKey(input) ? inputList[input] : new LinkedList<InputElement>();
        LinkedList<InputElement> hitElements = new LinkedList<InputElement>();
        CastRay(input, ref hitElements);
        foreach (var element in hitElements) {
            if (elements.Contains(element)) {
                continue;
            }
            elements.AddLast(element);
            element.OnNewInput(input);
        }
        OnNewInput(input);

        // Registered even when nothing was hit, so the later move and up for this input still find
        // it.
        if (!inputList.ContainsKey(input)) {
            inputList.Add(input, elements);
        }
    }

    private void InputUp(IInput input) {
        // The indexer throws for an untracked input; the callers look the input up by id first.
        LinkedList<InputElement> elements = inputList[input];
        foreach (var element in elements) {
            element.OnInputUp(input);
        }

        // Removed before the handler's own listeners run, so they no longer find it in the list.
        inputList.Remove(input);
        OnInputUp(input);
    }

    private void InputMove(IInput input) {
        LinkedList<InputElement> elements = inputList[input];
        LinkedList<InputElement> hitElements = new LinkedList<InputElement>();
        // Always takes every hit regardless of rayCastAll, so stacked elements can all stay
        // tracked.
        CastRay(input, ref hitElements, true);
        foreach (var element in hitElements) {
            if (elements.Contains(element)) {
                element.OnInputMove(input);
            }
        }

        // Calls OnInputMove of the input container
        OnInputMove(input);

        // Check if hitElements are different from elements and call onMoveOut accordingly
        for (var node = elements.First; node != null; ) {
            // Each tracked element gets one call per move. One still under the pointer already got
            // a move above. One no longer hit gets an out and is dropped if removeOnOut is set;
            // otherwise it gets a move anyway. Next is saved before a node may be removed.
            var next = node.Next;
            if (!hitElements.Contains(node.Value) && node.Value.removeOnOut) {
                node.Value.OnInputMoveOut(input);
                elements.Remove(node.Value);
            } else if (!hitElements.Contains(node.Value)) {
                node.Value.OnInputMove(input);
            }
            node = next;
        }
    }

    /// <summary>
    /// Linear scan of tracked inputs; returns the first whose id matches, or null.
    /// </summary>
    public virtual IInput GetInputById(int id) {
        foreach (var input in inputList.Keys) {
            if (input.getId() == id) {
                return input;
            }
        }
        return null;
    }

    protected virtual void LateUpdate() {
        RunLateUpdate();
    }

    /// <summary>
    /// A pending cancel makes this one call return early and clears the flag.
    /// </summary>
    public virtual void RunLateUpdate() {
        if (!camera.enabled || !isClickEnabled) {
            return;
        }
        if (isFrameCancelled) {
            isFrameCancelled = false;
            return;
        }
        HandleTouches();
    }
}
