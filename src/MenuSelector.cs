/*
 * Drives a joystick-style selection cursor over a list of MenuSelectorPoint entries, showing left
 * and right pointer arrows beside the chosen point and reporting choices through events. Menus
 * form a static stack: a new one pauses all earlier ones in Awake, and disabling one resumes the
 * latest remaining menu. ChangePoint sets the selection by unhighlighting the old point, moving
 * the pointers and highlighting the new one. Both ChangePoint and Resume act only when a joystick
 * name was found at Awake. DoDelayedStart picks a first point about 0.2 seconds of real time after
 * Start, and Update turns direction changes into directionChange and shoulder events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuSelector : MonoBehaviour {

    public delegate void SelectMenuItem(string itemId);
    /// <summary>
    /// Raised with a point id, or with the fixed strings Back and Default from GoBack and
    /// SelectPoint.
    /// </summary>
    public event SelectMenuItem onSelectMenuItem = null;

    public delegate void ChangeShoulderDirection(DirectionChange direction);
    public event ChangeShoulderDirection onChangeShoulderDirection = null;

    //List of points on the menu. currentPoint needs to at least exist inside points list.
    public List<MenuSelectorPoint> points = new List<MenuSelectorPoint>();
    public GameObject leftPointer;
    public GameObject leftPointerArrow;
    public GameObject rightPointer;
    public GameObject rightPointerArrow;

    /// <summary>
    /// Null until a point is chosen; Update skips direction handling while it is null.
    /// </summary>
    protected MenuSelectorPoint currentPoint = null;

    protected Vector2 direction = Vector2.zero;
    /// <summary>
    /// Last direction acted on; UpdateDirection compares direction against it to detect a change.
    /// </summary>
    protected Vector2 newDirection = Vector2.zero;

    protected Vector2 shoulderDirection = Vector2.zero;
    protected Vector2 newShoulderDirection = Vector2.zero;

    protected DirectionChange shoulderDirectionChange;
    protected DirectionChange directionChange;

	[HideInInspector]
	public bool isEnabled;

	protected Queue<MenuSelectorPoint> pointHistory = new Queue<MenuSelectorPoint>();

	protected int activeLayer = 12; // 2D UI layer.
	protected float tweenDist = 0.8f;
	/// <summary>
	/// Arrow objects are moved to this layer to hide them and back to activeLayer to show them.
	/// </summary>
	private int ignoreLayer = 17;

    protected float startTime;
    protected bool hasDoneDelayedStart;

	protected virtual void Awake() {
        Input.ResetInputAxes();
        string[] joystickNames = Input.GetJoystickNames();
        // Stored once here; Resume, DoDelayedStart and ChangePoint all gate on this count.
        joystickLen = joystickNames.Length;
        if (joystickLen >= 0)
        {
            isEnabled = true;
        }

        if (leftPointerArrow != null) leftPointerArrow.layer = ignoreLayer;
		if (rightPointerArrow != null) rightPointerArrow.layer = ignoreLayer;

		// Every menu already open is paused before this one joins, so only the newest takes input.
		foreach (MenuSelector m in currentMenus) {
			m.Pause();
		}
		currentMenus.Add (this);
    }

    /// <summary>
    /// Open menus in Awake order; the last qualifying entry is the one resumed when another closes.
    /// </summary>
    static List<MenuSelector> currentMenus = new List<MenuSelector>();
	/// <summary>
	/// Removes this menu, then resumes only the latest remaining menu whose name lacks the marker
	/// checked below. A closing menu with that marker in its name resumes none.
	/// </summary>
	void OnDisable() {
		foreach (MenuSelector m in currentMenus) {
			if (m == this) {
				currentMenus.Remove(m);
				break;
			}
		}

        // HACK get out of before unpause in case of Dallenex (Custom Match)
        if (this.name.Contains("Dallenex")) return;

        for (int i = currentMenus.Count - 1; i >= 0; i--)
        {
            if (!currentMenus[i].name.Contains("Dallenex"))
            {
                currentMenus[i].Resume();

                break;
            }
        }
	}

	public void Pause() {
		Pause(true);
	}

	/// <summary>
	/// Stops input handling; isHide also hides both arrows, while false leaves them visible.
	/// </summary>
	public void Pause(bool isHide) {
		isEnabled = false;

		if (leftPointerArrow != null && isHide) leftPointerArrow.layer = ignoreLayer;
		if (rightPointerArrow != null && isHide) rightPointerArrow.layer = ignoreLayer;
	}

    private int joystickLen;
	/// <summary>
	/// Does nothing without joysticks. Otherwise it re-enables input, picks the first active point
	/// if none is chosen, and shows the arrows matching the point's type without moving the
	/// pointers.
	/// </summary>
	public void Resume() {
        if (joystickLen > 0)
        {
            isEnabled = true;

            if (currentPoint == null && points.Count > 0)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (points[i].IsActive())
                    {
                        ChangePoint(points[i]);
                        break;
                    }
                }
            }

            // If we still don't have selection, return.
            if (currentPoint == null) return;

            if (leftPointerArrow != null)
            {
                if (currentPoint.type == MenuSelectorPointType.LEFT || currentPoint.type == MenuSelectorPointType.ASAP)
                {
                    leftPointerArrow.layer = activeLayer;
                }
            }

            if (rightPointerArrow != null)
            {
                if (currentPoint.type == MenuSelectorPointType.RIGHT || currentPoint.type == MenuSelectorPointType.ASAP)
                {
                    rightPointerArrow.layer = activeLayer;
                }
            }
        }
    }

    void Start() {
        startTime = Time.realtimeSinceStartup;
    }

	/// <summary>
	/// Runs once from Update and picks the first active point in list order. With no joystick,
	/// input disabled or no active point, the selection stays null, but hasDoneDelayedStart is
	/// still set.
	/// </summary>
	protected virtual void DoDelayedStart() {
        Debug.Log("MenuSelector("+this+").DoDelayedStart - isEnabled:"+isEnabled+", points.Count:"+points.Count);
		if (joystickLen > 0 && isEnabled && points.Count > 0) {
			for (int i = 0; i < points.Count; i++) {
				if (points[i].IsActive()) {
					ChangePoint(points[i]);
					break;
				}
			}
		}
        hasDoneDelayedStart = true;
    }

    public void AddPoint(MenuSelectorPoint newPoint) {
        points.Add(newPoint);
    }

    protected void Update() {
        if (!hasDoneDelayedStart) {
            float time = Time.realtimeSinceStartup;
            // Real time is used, so the delay still elapses when Time.timeScale is 0.
            if (time - startTime > 0.2f) {
                this.DoDelayedStart();
            }
        }

        if (isEnabled && currentPoint != null) {
			UpdateDirection();
		}
    }

	/// <summary>
	/// A change on x wins over y in the same frame. For example, direction (1,0) against a stored
	/// (0,0) stores x = 1 and sets RIGHT. A return to (0,0) stores 0 but leaves directionChange as
	/// RIGHT. Shoulder changes raise the event at once and then reset to NONE.
	/// </summary>
	protected virtual void UpdateDirection() {
		if (isEnabled) {
			if (direction.x != this.newDirection.x) {
				this.newDirection.x = direction.x;
				if (direction.x != 0)
					this.directionChange = (direction.x > 0) ? DirectionChange.RIGHT : DirectionChange.LEFT;
			} else if (direction.y != this.newDirection.y) {
				this.newDirection.y = direction.y;
				if (direction.y != 0)
					this.directionChange = (direction.y > 0) ? DirectionChange.UP : DirectionChange.DOWN;
			}

			if (shoulderDirection.x != this.newShoulderDirection.x) {
				this.newShoulderDirection.x = shoulderDirection.x;
				if (shoulderDirection.x != 0) {
					this.shoulderDirectionChange = 
						(this.newShoulderDirection.x > 0) 
							? DirectionChange.RIGHT 
							: DirectionChange.LEFT;
					if (onChangeShoulderDirection != null) onChangeShoulderDirection(
						this.shoulderDirectionChange
					);
					shoulderDirectionChange = DirectionChange.NONE;
				}
			}
		}
	}
	
    public virtual void ChangePoint(string pointId) {
        ChangePoint(GetPointById(pointId));
    }

    /// <summary>
    /// Ignores null, disabled input and zero joysticks. The old point gets Unhighlight and the new
    /// one Highlight, each with the last directionChange, through SendMessage that tolerates a
    /// missing receiver.
    /// </summary>
    public virtual void ChangePoint(MenuSelectorPoint newPoint) {
		Debug.Log("MenuSelector["+gameObject.name+"].ChangePoint - newPoint:"+(newPoint != null ? newPoint.id : "null"));
		if (!isEnabled) return;

		if (joystickLen <= 0) return;

		if (newPoint != null) {
            if (currentPoint != null && currentPoint.coreObj != null) {
                currentPoint.coreObj.SendMessage("Unhighlight", this.directionChange, SendMessageOptions.DontRequireReceiver);
            }
			currentPoint = newPoint;

            if (newPoint.parent != null) {
                // Reparents this selector under the point's parent transform when one is set.
                this.gameObject.transform.parent = newPoint.parent;
            }

			// Both arrows are hidden first, so a one-sided point shows only its own side.
			if (leftPointerArrow != null) leftPointerArrow.layer = ignoreLayer;
			if (rightPointerArrow != null) rightPointerArrow.layer = ignoreLayer;

            if (currentPoint.type == MenuSelectorPointType.LEFT || currentPoint.type == MenuSelectorPointType.ASAP)
            {
                if (leftPointerArrow != null) leftPointerArrow.layer = activeLayer;
				// LEFT or ASAP points need leftPointer and leftPos set. Only x and y follow the
				// anchor; z keeps the pointer's depth.
				Vector3 leftPointerPos = leftPointer.transform.position;
				leftPointerPos.x = currentPoint.leftPos.position.x;
				leftPointerPos.y = currentPoint.leftPos.position.y;
                leftPointer.transform.position = leftPointerPos;
            }

            if (currentPoint.type == MenuSelectorPointType.RIGHT || currentPoint.type == MenuSelectorPointType.ASAP)
            {
				if (rightPointerArrow != null) rightPointerArrow.layer = activeLayer;
				Vector3 rightPointerPos = rightPointer.transform.position;
				rightPointerPos.x = currentPoint.rightPos.position.x;
				rightPointerPos.y = currentPoint.rightPos.position.y;
                rightPointer.transform.position = rightPointerPos;
            }

			pointHistory.Enqueue(newPoint);

			if (currentPoint.coreObj != null) {
				currentPoint.coreObj.SendMessage("Highlight", this.directionChange, SendMessageOptions.DontRequireReceiver);
			}
		}
    }

	protected void GoBack() {
		if (onSelectMenuItem != null) onSelectMenuItem("Back");
	}

	protected virtual void SelectPoint() {
		if (onSelectMenuItem != null) onSelectMenuItem(currentPoint == null ? "Default" : currentPoint.id);
	}

	/// <summary>
	/// Returns the first point with a matching id, or null, which ChangePoint ignores.
	/// </summary>
	protected MenuSelectorPoint GetPointById(string id) {
		foreach (MenuSelectorPoint point in points) {
			if (point.id == id) {
				return point;
			}
		}
		return null;
	}
}
