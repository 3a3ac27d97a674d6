/*
 * Instantiates the Resources asset at the path in window each time target reports UP or any alias
 * of it. Subscribes in Start and unsubscribes in OnDestroy, so target must be set before Start.
 */
using UnityEngine;

public class LoadResourceAction : MonoBehaviour {
    public InputElement target = null;
    public string window;

    public void Start() {
        target.inputAction += OnInputAction;
    }

    public void OnDestroy() {
        target.inputAction -= OnInputAction;
    }

    public void OnInputAction(InputElement target, InputElement.InputAction action, IInput input) {
        if (action == InputElement.InputAction.UP) {
            Instantiate(Resources.Load(window));
        }
    }
}
