/*
 * Camera that snaps to standardPos at Start, then eases its position and facing toward it every
 * physics step.
 */
using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour
{
    public Transform standardPos;
    public Marker marker;
    public float smooth = 3f;

    void Start()
    {
        transform.position = standardPos.position;
        transform.forward = standardPos.forward;
    }

    void FixedUpdate()
    {
        // In FixedUpdate, deltaTime is the fixed step, so with smooth 3 and a 0.02 s step each
        // update closes 6% of the remaining gap.
        transform.position = Vector3.Lerp(transform.position, standardPos.position, Time.deltaTime * smooth);
        transform.forward = Vector3.Lerp(transform.forward, standardPos.forward, Time.deltaTime * smooth);
    }
}
