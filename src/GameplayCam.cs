/*
 * Moves the camera in LateUpdate by easing its position and rotation toward a goal that the
 * current Mode picks, so every shot but INTRO_1 closes in gradually rather than snapping.
 * LateUpdate does nothing until Init supplies a hero, and SetScrollPosition clamps to the
 * totalCamLength that Init stores. The setters carry the hero's scroll, zoom and offsets in.
 * FollowPosition and FollowLookAt combine them with the track direction from GameTerrain, falling
 * back to world forward when there is no scene manager or terrain.
 */
using UnityEngine;

// The battle camera. It follows the hero along the terrain's camera track (GameTerrain.GetTrackDirection
// at the scroll position the hero reports each frame), looking ahead of him; the hero's control mode and
// speed set its height and offsets. The intro, death, victory and repair moments have their own shots.
// FloorInput sits on the same GameObject.
[RequireComponent(typeof(Camera))]
public class GameplayCam : MonoBehaviour
{
    public enum Mode
    {
        INACTIVE,
        INTRO_1,
        INTRO_2,
        FOLLOW,
        DEATH,
        WIN,
        REPAIR
    }

    // the follow shot: behind and above the hero, pulled back further the faster he runs
    private const float followDistance = 8f;
    private const float followHeight = 7f;
    /// <summary>
    /// Full zoom adds 3 back and 2 up, so at zoom 1 the camera sits 11 behind and 9 above the hero,
    /// plus constHeight.
    /// </summary>
    private const float zoomDistance = 3f;
    private const float zoomHeight = 2f;
    private const float followRate = 4f;

    private Mode mode = Mode.INACTIVE;
    private Hero3 hero;
    private Hero3.ControlMode controlMode = Hero3.ControlMode.TARGET;

    private float totalCamLength;
    private float scrollPosition;
    private float constHeight;
    private float camLookForwardOffset;
    private float camPosForwardOffset;
    private float zoom;

    private Transform startParent;
    private float orbitAngle;

    private void Awake()
    {
        // Kept so the WIN shot can tell whether something else has since reparented the camera.
        startParent = transform.parent;
    }

    public void Init(Hero3 hero, float totalCamLength)
    {
        this.hero = hero;
        this.totalCamLength = totalCamLength;

        scrollPosition = 0f;
        zoom = 0f;
    }

    public void SetMode(Mode mode)
    {
        this.mode = mode;

        // Snaps at once so the intro shot shows on the first frame; LateUpdate then keeps it
        // pinned to the holder as that moves.
        if (mode == Mode.INTRO_1 && hero != null && hero.introCamHolder != null)
        {
            transform.position = hero.introCamHolder.position;
            transform.rotation = hero.introCamHolder.rotation;
        }
    }

    public void SetHeroControlMode(Hero3.ControlMode controlMode)
    {
        this.controlMode = controlMode;
    }

    public void SetConstHeight(float constHeight)
    {
        this.constHeight = constHeight;
    }

    public void SetCamLookForwardOffset(float offset)
    {
        camLookForwardOffset = offset;
    }

    public void SetCamPosForwardOffset(float offset)
    {
        camPosForwardOffset = offset;
    }

    public void SetScrollPosition(float scrollPosition)
    {
        this.scrollPosition = Mathf.Clamp(scrollPosition, 0f, totalCamLength);
    }

    // 0 standing still, 1 running flat out
    public void SetZoom(float zoom)
    {
        this.zoom = Mathf.Clamp01(zoom);
    }

    private void LateUpdate()
    {
        if (hero == null)
        {
            return;
        }

        switch (mode)
        {
            case Mode.INTRO_1:
                if (hero.introCamHolder != null)
                {
                    transform.position = hero.introCamHolder.position;
                    transform.rotation = hero.introCamHolder.rotation;
                }
                break;
            case Mode.INTRO_2:
                MoveTowards(FollowPosition(), FollowLookAt(), 1.5f);
                break;
            case Mode.FOLLOW:
                // Thumbstick control doubles the catch-up rate to 8, keeping the camera closer
                // behind direct steering.
                MoveTowards(FollowPosition(), FollowLookAt(), controlMode == Hero3.ControlMode.THUMBSTICK ? followRate * 2f : followRate);
                break;
            case Mode.DEATH:
                if (hero.deathCamLocation != null)
                {
                    MoveTowards(hero.deathCamLocation.position, hero.transform.position, 2f);
                }
                break;
            case Mode.WIN:
                // once the scene has handed the camera to another holder (the gold mine), it stays there
                if (transform.parent == startParent)
                {
                    orbitAngle += 10f * Time.deltaTime;
                    // Turns at 10 degrees a second, sweeping the usual behind-and-above offset
                    // around the hero.
                    Vector3 offset = Quaternion.Euler(0f, orbitAngle, 0f) * (-Forward() * followDistance + Vector3.up * followHeight);
                    MoveTowards(hero.transform.position + offset, hero.transform.position + Vector3.up, 2f);
                }
                break;
            case Mode.REPAIR:
                Vector3 end = GetTerrain() != null ? GetTerrain().GetTrackPosition(totalCamLength) : hero.transform.position;
                // Frames the track's end from twice the full-zoom offset: 22 back and 18 up.
                MoveTowards(end - Forward() * (followDistance + zoomDistance) * 2f + Vector3.up * (followHeight + zoomHeight) * 2f, end, 1f);
                break;
        }
    }

    private GameTerrain GetTerrain()
    {
        return GameSceneManager.instance != null ? GameSceneManager.instance.terrain : null;
    }

    // the way the track runs where the hero is
    private Vector3 Forward()
    {
        GameTerrain terrain = GetTerrain();
        return terrain != null ? terrain.GetTrackDirection(scrollPosition) : Vector3.forward;
    }

    private Vector3 FollowPosition()
    {
        Vector3 forward = Forward();
        // At zoom 0.5 this gives distance 9.5 and height 8 plus constHeight; camPosForwardOffset
        // then shortens the distance behind.
        float distance = followDistance + zoomDistance * zoom;
        float height = followHeight + zoomHeight * zoom + constHeight;
        return hero.transform.position + forward * (camPosForwardOffset - distance) + Vector3.up * height;
    }

    private Vector3 FollowLookAt()
    {
        return hero.transform.position + Forward() * camLookForwardOffset + Vector3.up * constHeight;
    }

    private void MoveTowards(Vector3 position, Vector3 lookAt, float rate)
    {
        // Each frame covers a fraction of the remaining gap, e.g. deltaTime 0.02 at rate 4 moves 8
        // percent; the clamp stops a long frame from overshooting.
        float t = Mathf.Clamp01(Time.deltaTime * rate);
        transform.position = Vector3.Lerp(transform.position, position, t);

        Vector3 look = lookAt - transform.position;
        // Skips turning when the camera is almost on its target, since a zero look vector gives no
        // direction.
        if (look.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(look), t);
        }
    }
}
