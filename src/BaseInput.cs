using UnityEngine;

/// <summary>
/// What every touch or mouse press shares: where it started, how far it has moved since the last
/// frame (Update is called once a frame by the CameraInputHandler that owns it) and since it began,
/// and how long it has been held. Movements are in screen pixels.
/// </summary>
public abstract class BaseInput : IInput {
    // A click is a press let go within this time...
    public const float CLICK_MAX_DURATION = 0.5f;
    // ...that has not moved further than this, in inches of screen.
    public const float CLICK_MAX_MOVEMENT_INCHES = 0.1f;

    /// <summary>
    /// Used when Screen.dpi reports 0, as Unity does when the density is unknown.
    /// </summary>
    private const float DEFAULT_DPI = 160f;
    /// <summary>
    /// Each frame, the smoothed delta moves halfway toward the new delta.
    /// </summary>
    private const float SMOOTHING = 0.5f;

    private readonly CameraInputHandler camera;
    private readonly Vector2 startPosition;
    private readonly float startTime;

    private Vector2 lastPosition;
    private Vector2 smoothDelta = Vector2.zero;

    protected BaseInput(Vector2 startPosition, CameraInputHandler camera) {
        this.camera = camera;
        this.startPosition = startPosition;
        this.lastPosition = startPosition;
        // realtimeSinceStartup keeps durations independent of Time.timeScale.
        this.startTime = Time.realtimeSinceStartup;
    }

    public abstract int getId();

    public abstract Vector2 GetPosition();

    // Where the input was at the last Update.
    public Vector2 LastPosition() {
        return lastPosition;
    }

    // The movement since the last Update.
    public Vector2 DeltaMovement() {
        return GetPosition() - lastPosition;
    }

    // DeltaMovement averaged over the last frames, for momentum.
    public Vector2 SmoothDeltaMovement() {
        // Example: a smoothed value of (0,0) and a delta of (10,0) give (5,0).
        return Vector2.Lerp(smoothDelta, DeltaMovement(), SMOOTHING);
    }

    // The movement since the input began.
    public Vector2 GlobalMovement() {
        return GetPosition() - startPosition;
    }

    public bool IsConsideredClick() {
        float dpi = Screen.dpi > 0f ? Screen.dpi : DEFAULT_DPI;
        // At 160 dpi, 0.1 inch is 16 pixels, so a click moves at most 16 pixels within 0.5 s.
        return GetDuration() <= CLICK_MAX_DURATION && GlobalMovement().magnitude / dpi <= CLICK_MAX_MOVEMENT_INCHES;
    }

    public virtual void Update() {
        // This must run before lastPosition is updated. The other order would make the delta read
        // as zero.
        smoothDelta = SmoothDeltaMovement();
        lastPosition = GetPosition();
    }

    public float GetDuration() {
        return Time.realtimeSinceStartup - startTime;
    }

    public CameraInputHandler GetInputCamera() {
        return camera;
    }
}
