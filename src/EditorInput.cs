/*
 * Turns raw touches on the editor camera into editing actions. Each DOWN, MOVE and UP arrives
 * through the InputElement event subscribed in OnEnable. A press on the already-selected placeable
 * starts a move that follows the finger across Floor hits; any other drag only shifts a target
 * scroll position along the terrain track. LateUpdate eases the camera toward that target and
 * applies held rotate and zoom rates, then places the camera at an offset from the look point.
 * Init or InitCampRaid must run first; until a GameSceneManager and terrain exist, UpdateCamera
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

// The defence editor's hands, on the editor camera (as VillageEditorInput is in the village): a tap
// selects a placeable, a drag on the selected one moves it hex by hex, a drag elsewhere scrolls the
// camera along the terrain; the EditorUI buttons rotate and zoom the view and rotate, duplicate,
// delete or show the selected placeable. Placeables only change in a full edit (own defence or
// location editor); in a camp raid the camera just looks at the raid.
public class EditorInput : MonoBehaviour
{
    /// <summary>
    /// Rotate and zoom rates last until the matching Stop call; SCROLL_RATE times deltaTime is the
    /// share of the remaining scroll covered each frame, about 0.13 at 60 frames a second.
    /// </summary>
    private const float ROTATE_SPEED = 90f;     // degrees a second while a view button is held
    private const float ZOOM_SPEED = 1f;        // of the zoom range a second
    private const float PAN_SPEED = 0.05f;      // world units per pixel dragged
    private const float SCROLL_RATE = 8f;

    // the camera's offset from the point it looks at, zoomed out and zoomed in
    private const float FAR_DISTANCE = 24f;
    /// <summary>
    /// Zoom 0 sits at the far offset and zoom 1 at the near one; the starting zoom of 0.5 gives 17
    /// units back and 15.5 up.
    /// </summary>
    private const float FAR_HEIGHT = 22f;
    private const float NEAR_DISTANCE = 10f;
    private const float NEAR_HEIGHT = 9f;

    /// <summary>
    /// Both must sit on the same GameObject as this component; Awake fetches them there.
    /// </summary>
    private Camera mainCam;
    private InputElement inputElement;

    private bool isFullEdit;
    private bool isCampRaid;

    private Placeable selected;
    private bool isMovingSelected;
    /// <summary>
    /// Updated on every MOVE, so each drag step is measured from the previous event rather than
    /// from the press.
    /// </summary>
    private Vector2 currentDownPos;
    /// <summary>
    /// Starts at the selected placeable's hex centre on screen and is shifted by each drag step, so
    /// the placeable moves with the finger without jumping its centre under it.
    /// </summary>
    private Vector2 itemRootScreenPos;

    private float navScrollPos;
    /// <summary>
    /// Pan changes only the target; UpdateCamera eases navScrollPos toward it, both within
    /// 0..maxScrollPos.
    /// </summary>
    private float targetNavScrollPos;
    private float maxScrollPos;

    /// <summary>
    /// Degrees about the world up axis, left unbounded.
    /// </summary>
    private float camRot;
    private float rotateRate;
    private float zoom = 0.5f;
    private float zoomRate;

    private void Awake()
    {
        mainCam = GetComponent<Camera>();
        inputElement = GetComponent<InputElement>();
    }

    private void OnEnable()
    {
        inputElement.inputAction += HandleInputElementinputAction;
    }

    private void OnDisable()
    {
        inputElement.inputAction -= HandleInputElementinputAction;
    }

    public void Init(bool isFullEdit, float totalCamLength)
    {
        this.isFullEdit = isFullEdit;
        isCampRaid = false;

        maxScrollPos = Mathf.Max(0f, totalCamLength);
        // Snaps the current position to the clamped target, so a new length does not make the
        // camera glide.
        navScrollPos = targetNavScrollPos = Mathf.Clamp(targetNavScrollPos, 0f, maxScrollPos);

        UpdateCamera(1f);
    }

    public void InitCampRaid()
    {
        isFullEdit = false;
        isCampRaid = true;

        // A raid allows no selection, so any earlier highlight is cleared.
        ResetSelected();
        UpdateCamera(1f);
    }

    private GameTerrain terrain
    {
        get { return GameSceneManager.instance.terrain; }
    }

    private EditorUI editorUI
    {
        get { return GameSceneManager.instance.editorUI; }
    }

    private void ChangeMode(SectionEditorMode mode)
    {
        if (editorUI != null)
        {
            editorUI.ChangeMode(mode);
        }
    }

    private void HandleInputElementinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // Touches do nothing during a raid or while any window is open.
        if (isCampRaid || WindowManager2.GetInstance().currentWindow != null)
        {
            return;
        }

        if (action == InputElement.InputAction.DOWN)
        {
            currentDownPos = input.GetPosition();

            // Only a press on the placeable that is already selected starts a move; the first tap
            // selects it on UP.
            if (isFullEdit && selected != null && GetPlaceableAt(currentDownPos) == selected)
            {
                isMovingSelected = true;
                itemRootScreenPos = mainCam.WorldToScreenPoint(GetSelectedLocation());

                ChangeMode(SectionEditorMode.PLACEABLE_MOVING);
                GameSceneManager.instance.OnEditorInputDown(selected);
            }
        }
        else if (action == InputElement.InputAction.MOVE)
        {
            Vector2 drag = input.GetPosition() - currentDownPos;
            currentDownPos = input.GetPosition();

            if (isMovingSelected)
            {
                itemRootScreenPos += drag;

                RaycastHit hit;
                // Only the Floor layer within 100 units counts; on a miss the placeable stays put,
                // but the screen point keeps accumulating.
                if (Physics.Raycast(mainCam.ScreenPointToRay(itemRootScreenPos), out hit, 100f, 1 << LayerMask.NameToLayer("Floor")))
                {
                    terrain.hexGrid.HandleInputMove(hit.point, selected);
                }
            }
            else
            {
                Pan(drag);
            }
        }
        else if (action == InputElement.InputAction.UP)
        {
            if (isMovingSelected)
            {
                EndMove();
            }
            else if (input.IsConsideredClick())
            {
                Placeable placeable = GetPlaceableAt(input.GetPosition());
                if (placeable != null)
                {
                    SelectPlaceable(placeable, SectionEditorMode.PLACEABLE_SELECTED);
                }
                else
                {
                    ResetSelected();
                }
            }
        }
        else if (action == InputElement.InputAction.CANCELLED)
        {
            // A cancelled touch ends a move the same way a release does; otherwise it is ignored.
            if (isMovingSelected)
            {
                EndMove();
            }
        }
    }

    /// <summary>
    /// The placeable stays selected after the move ends.
    /// </summary>
    private void EndMove()
    {
        isMovingSelected = false;

        ChangeMode(SectionEditorMode.PLACEABLE_SELECTED);
        GameSceneManager.instance.OnPlaceablesUpdated();
        GameSceneManager.instance.OnEditorInputUp(selected);
    }

    // a drag scrolls the camera along the terrain as if the ground were pulled by the finger
    private void Pan(Vector2 drag)
    {
        Vector3 right = transform.right;
        right.y = 0f;
        Vector3 forward = transform.forward;
        forward.y = 0f;

        // The drag is flattened onto the ground, turned into world units and reversed. Only its
        // part along the track direction scrolls: dragging 100 px up with the camera facing along
        // the track gives a move of 5 units back.
        Vector3 move = -(right.normalized * drag.x + forward.normalized * drag.y) * PAN_SPEED;
        targetNavScrollPos = Mathf.Clamp(targetNavScrollPos + Vector3.Dot(move, terrain.GetTrackDirection(navScrollPos)), 0f, maxScrollPos);
    }

    // the placeable under a screen point, nearest first
    private Placeable GetPlaceableAt(Vector2 screenPos)
    {
        RaycastHit[] hits = Physics.RaycastAll(mainCam.ScreenPointToRay(screenPos), 100f);
        // RaycastAll returns hits unordered; sorting by distance lets the nearest hit decide.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        List<Placeable> placeables = GameSceneManager.instance.GetPlaceables();
        foreach (RaycastHit hit in hits)
        {
            foreach (Placeable placeable in placeables)
            {
                // A hit counts when its collider is the target object or under it; for each hit,
                // the first matching placeable in the list wins.
                if (placeable != null && placeable.targetObject != null && hit.transform.IsChildOf(placeable.targetObject.transform))
                {
                    return placeable;
                }
            }
        }

        return null;
    }

    private Vector3 GetSelectedLocation()
    {
        Hex hex = terrain.hexGrid.GetHexAtHexVector(selected.hexPosition);
        // Falls back to the transform's position when its hex is not on the grid.
        return hex != null ? hex.globalLoc : selected.transform.position;
    }

    public void SelectPlaceable(Placeable placeable, SectionEditorMode mode)
    {
        if (selected != null)
        {
            // The old highlight goes before the reference is replaced; otherwise it would stay
            // lit.
            terrain.hexGrid.ResetHighlight(selected);
        }

        selected = placeable;
        isMovingSelected = false;

        if (selected != null)
        {
            terrain.hexGrid.SetHighlight(selected);
            itemRootScreenPos = mainCam.WorldToScreenPoint(GetSelectedLocation());
            ChangeMode(mode);
        }
        else
        {
            ChangeMode(SectionEditorMode.PAN);
        }
    }

    public Placeable GetSelected()
    {
        return selected;
    }

    public void ResetSelected()
    {
        if (selected != null)
        {
            terrain.hexGrid.ResetHighlight(selected);
        }

        selected = null;
        isMovingSelected = false;

        ChangeMode(SectionEditorMode.PAN);
    }

    // Where a new placeable goes: the floor a little above the middle of the screen.
    public Vector3 GetCameraLookLocation()
    {
        RaycastHit floorRayHit;
        // Screen y counts from the bottom, so on a 1080-pixel screen the ray goes through y 648.
        Ray floorRay = mainCam.ScreenPointToRay(new Vector2(Screen.width / 2f, (Screen.height / 5f) * 3f));
        if (Physics.Raycast(floorRay, out floorRayHit, 100f, 1 << LayerMask.NameToLayer("Floor")))
        {
            return floorRayHit.point;
        }

        return GetLookPoint();
    }

    public void RotateView(float dir)
    {
        // Positive and negative dir turn opposite ways; dir 1 turns 90 degrees a second.
        rotateRate = dir * ROTATE_SPEED;
    }

    public void StopRotateView()
    {
        rotateRate = 0f;
    }

    public void ZoomView(float dir)
    {
        // At dir 1 the whole 0..1 zoom range is crossed in one second.
        zoomRate = dir * ZOOM_SPEED;
    }

    public void StopZoomView()
    {
        zoomRate = 0f;
    }

    public void RotateSelected(int dir)
    {
        if (selected == null || !isFullEdit)
        {
            return;
        }

        terrain.hexGrid.RotateHexEntity(selected, dir);
        GameSceneManager.instance.OnPlaceablesUpdated();
    }

    // a new placeable of the selected one's type and level, if the credits and the category limit allow
    public void DuplicateSelected()
    {
        if (selected == null || !isFullEdit)
        {
            return;
        }

        PlaceableInfo info = selected.codex;

        // -1 means no category limit applies.
        int limit = -1;
        if (GameSceneManager.instance.GetDefence().GetLevelInfo() != null)
        {
            limit = GameSceneManager.instance.GetDefence().GetLevelInfo().GetCategoryLimit(info.category);
        }
        // Refused once the count reaches the limit, e.g. a limit of 4 with 4 already placed.
        if (limit > -1 && GameSceneManager.instance.GetPlaceableCountByCategory(info.category) >= limit)
        {
            WindowManager2.GetInstance().ShowDefenceLimitReached(info);
            return;
        }

        if (selected.levelInfo.credits > GameSceneManager.instance.credits.GetRemainingAmount())
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
            {
                title = "OOPS",
                message = "You don't have enough credits left to place a " + info.name,
                but1Text = "OK"
            });
            return;
        }

        GameSceneManager.instance.GeneratePlaceableByHandByInstance(selected.myPlaceableDef);
    }

    public void DeleteSelected()
    {
        if (selected == null || !isFullEdit)
        {
            return;
        }

        // Kept locally because ResetSelected clears the field before the removal.
        Placeable placeable = selected;
        ResetSelected();
        GameSceneManager.instance.RemovePlaceable(placeable);
    }

    // The selected placeable's info: to change its level, units and boosts in a full edit, else to read.
    public void OpenInfoWindow()
    {
        if (selected == null)
        {
            return;
        }

        if (isFullEdit)
        {
            WindowManager2.GetInstance().OpenWindow<DefenceInfoMenu>(new DefenceInfoMenuParams()
            {
                placeable = selected
            });
            return;
        }

        WindowManager2.GetInstance().OpenWindow<PlaceableInfoMenu>(new PlaceableInfoMenuParams()
        {
            mode = PlaceableInfoMenu.Mode.INFO,
            placeableInfo = selected.codex,
            level = selected.level
        });
    }

    private void LateUpdate()
    {
        camRot += rotateRate * Time.deltaTime;
        zoom = Mathf.Clamp01(zoom + zoomRate * Time.deltaTime);

        // UpdateCamera clamps this fraction to 1, so a frame of 0.125 s or longer snaps straight
        // to the target scroll.
        UpdateCamera(Time.deltaTime * SCROLL_RATE);
    }

    // the point the camera looks at: the raid's centre, or the terrain's track at the scroll position
    private Vector3 GetLookPoint()
    {
        if (isCampRaid)
        {
            Transform centre = GameSceneManager.instance.campRaidCentreLoc;
            // With no raid centre set, the camera looks at the world origin.
            return centre != null ? centre.position : Vector3.zero;
        }

        return terrain.GetTrackPosition(navScrollPos);
    }

    private void UpdateCamera(float rate)
    {
        if (GameSceneManager.instance == null || terrain == null)
        {
            return;
        }

        navScrollPos = Mathf.Lerp(navScrollPos, targetNavScrollPos, Mathf.Clamp01(rate));

        Vector3 lookPoint = GetLookPoint();
        // In a raid the offset is oriented along world +Z instead of along the track.
        Vector3 forward = isCampRaid ? Vector3.forward : terrain.GetTrackDirection(navScrollPos);

        Vector3 offset = new Vector3(0f, Mathf.Lerp(FAR_HEIGHT, NEAR_HEIGHT, zoom), -Mathf.Lerp(FAR_DISTANCE, NEAR_DISTANCE, zoom));
        // The offset is first oriented along the track direction, then turned by camRot about
        // world up, then added to the look point.
        transform.position = lookPoint + Quaternion.Euler(0f, camRot, 0f) * Quaternion.LookRotation(forward) * offset;
        transform.LookAt(lookPoint);
    }
}
