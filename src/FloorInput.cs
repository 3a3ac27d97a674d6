using UnityEngine;

// Tap-to-move for the hero (Hero3.ControlMode.TARGET), on the gameplay camera beside GameplayCam:
// a tap on an enemy defence sends the marker to it with that defence as the hero's target, a tap on
// the floor sends the marker to that spot. The camera's own InputElement (its CameraInputHandler)
// delivers the touches.
public class FloorInput : MonoBehaviour
{
    public Marker marker;

    private Camera cam;
    private InputElement inputElement;
    private bool isOn = true;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        inputElement = GetComponent<InputElement>();
    }

    private void OnEnable()
    {
        inputElement.inputAction += HandleInputAction;
    }

    private void OnDisable()
    {
        inputElement.inputAction -= HandleInputAction;
    }

    public void Toggle(bool isOn)
    {
        this.isOn = isOn;
    }

    private void HandleInputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (!isOn || marker == null)
        {
            return;
        }

        // Acts on release, and only when the touch counts as a click, so drags don't move the
        // marker.
        if (action == InputElement.InputAction.UP && input.IsConsideredClick())
        {
            Tap(input.GetPosition());
        }
    }

    private void Tap(Vector2 screenPosition)
    {
        Ray ray = cam.ScreenPointToRay(screenPosition);
        RaycastHit hit;

        // the nearest of what the hero may fight: the defences' colliders
        RaycastHit[] hits = Physics.RaycastAll(ray, 500f, 1 << LayerMask.NameToLayer("Attackable"));
        // RaycastAll returns hits in no set order; sorting by distance lets the nearest defence
        // win.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit attackableHit in hits)
        {
            // Attackables that are not defences are passed over and the next hit is tried.
            if (GameSceneManager.instance.defensiveColliders.Contains(attackableHit.collider))
            {
                Attackable target = attackableHit.collider.GetComponent<Attackable>();
                if (target != null)
                {
                    marker.Place(target.transform.position, target);
                    return;
                }
            }
        }

        // Reached only when no defence was hit.
        if (Physics.Raycast(ray, out hit, 500f, 1 << LayerMask.NameToLayer("Floor")))
        {
            marker.Place(hit.point, null);
        }
    }
}
