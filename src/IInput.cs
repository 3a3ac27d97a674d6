/*
 * Defines a tracked input that reports Vector2 positions and movement, a click test, an id, a
 * duration and its camera, and is advanced by Update.
 */
using UnityEngine;

public interface IInput
{
    Vector2 LastPosition();

    Vector2 GetPosition();

    Vector2 DeltaMovement();

    Vector2 SmoothDeltaMovement();

    Vector2 GlobalMovement();

    bool IsConsideredClick();

    void Update();

    int getId();

    float GetDuration();

    CameraInputHandler GetInputCamera();
}
