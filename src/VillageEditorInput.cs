/*
 * Handles camera movement and touch or mouse input in the village editor: highlighting floor
 * hexes, selecting buildings and dragging them across a hex grid. Awake finds the camera and the
 * InputElement. Init must then be called to set the scroll limits, register the TouchKit pinch and
 * rotation recognizers and start the fade-in. While the component is enabled, input arrives
 * through HandleInputElementinputAction. DOWN highlights a hex and may start a move, MOVE drags
 * the selected building, and UP selects the building under the pointer. selectedObject and
 * selectedVillageBuildingId are kept in step by SelectVillageBuilding and ResetSelected.
 * villageEditorUI.mode decides whether a press starts a move or clears the selection.
 */
using UnityEngine;
using System.Collections;

public class VillageEditorInput : MonoBehaviour {
	public enum CameraMode {
		PAN,
		PLACEABLE_FOCUS
	}
	
	private Camera mainCam;
	private CameraMode camMode;
	private InputElement inputElement;
	
	public VillageTerrain villageTerrain;
	public VillageEditorUI villageEditorUI;
	
	private float navScrollPos;
	private float targetNavScrollPos;
	
	private float targetCamRot;
	private float camRot;
	
	[HideInInspector]
	public VillageBuilding selectedObject {
		get; private set;
	}
	
	/// <summary>
	/// Pointer position at the last input event, so MOVE works with the change since the previous
	/// event, not since the press.
	/// </summary>
	private Vector2 currentDownPos = Vector2.zero;
	
	private float camStartingHeight = 22f;
	
	private float zoom;
	private float targetZoom;
	
	/// <summary>
	/// Screen position of the selected building's hex. Drag changes are added to it, and it is cast
	/// onto the floor to find where the building should go.
	/// </summary>
	private Vector2 itemRootScreenPos;
	
	private float camOffsetPos = 16f;
	
	private float minScrollPos = 16f;
	private float maxScrollPos = 20f;
	
	private bool isZooming = false;
	private bool isRotating = false;
	
	private float zoomRate;
	
	private Vector3 camPos = Vector3.zero;
	private Vector3 lookPos = Vector3.zero;
	
	private float maxZoom = 10f;
	
	public bool isHighlightClick = true;
	
	/// <summary>
	/// Uid of the selected building, or 0 when nothing is selected. On DOWN it tells whether the
	/// press landed on the building that is already selected.
	/// </summary>
	private int selectedVillageBuildingId;
	
	private Vector3 startCamRotation;
	private Vector3 startCamPosition;
	
	private Vector3 camTargetRotation;
	private Vector3 camTargetPosition;
	
	private Vector3 previousCamRotation;
	private Vector3 previousCamPosition;
	
	private float startTime;
	
	private bool isChangeToPan;
	
	void Awake() {
		mainCam = GetComponent<Camera>();
		
		inputElement = GetComponent<InputElement>();
	}
	
	public void Init(float totalCamLength) {		
		// For example, Init(30) sets the top scroll limit to 29.
		maxScrollPos = totalCamLength - 1f;
		
		targetNavScrollPos = navScrollPos = minScrollPos;
		
		TKPinchRecognizer pinchRec = new TKPinchRecognizer();
		pinchRec.gestureRecognizedEvent += ( r ) =>
		{
			// A NaN scale would pass through the clamp in FixedUpdate, because every comparison
			// with NaN is false. It is dropped here instead.
			if( float.IsNaN( r.deltaScale ) ) return;

			zoomRate = r.deltaScale;
			isZooming = true;
			villageEditorUI.ChangeMode(SectionEditorMode.ZOOMING);
		};

		pinchRec.gestureCompleteEvent += ( r ) =>
		{
			isZooming = false;
		};

		TouchKit.addGestureRecognizer( pinchRec );

		TKRotationRecognizer rotRec = new TKRotationRecognizer();
		rotRec.gestureRecognizedEvent += ( r ) =>
		{
			villageEditorUI.ChangeMode(SectionEditorMode.ROTATING);
		};

		rotRec.gestureCompleteEvent += ( r ) =>
		{
			villageEditorUI.ChangeMode(SectionEditorMode.PAN);
		};

		TouchKit.addGestureRecognizer( rotRec );
		
		StartCoroutine(FadeCamIn());
	}
	
	/// <summary>
	/// Fades in from a full overlay over 1 second. The camera height drops by 20 over 2.4 seconds
	/// and the field of view narrows by 20 over 1.4 seconds, both easing out. The fade overlay is
	/// removed after a 1 second wait.
	/// </summary>
	private IEnumerator FadeCamIn() {		
		iTween.CameraFadeAdd();
		iTween.CameraFadeFrom(1f, 1f);
		
		// iTween calls the onupdate callbacks by name, so these strings must match the private
		// methods below.
		iTween.ValueTo(base.gameObject, iTween.Hash(
			"time", 2.4f,
			"from", camStartingHeight + 20f,
			"to", camStartingHeight,
			"onupdate", "OnUpdateCamHeight",
			"easetype", iTween.EaseType.easeOutSine)
		);
		
		// The field of view is read when this call runs, so the tween ends at the value the camera
		// had beforehand.
		iTween.ValueTo(base.gameObject, iTween.Hash(
			"time", 1.4f,
			"from", base.camera.fieldOfView + 20f,
			"to", base.camera.fieldOfView,
			"onupdate", "OnUpdateCamFoV",
			"easetype", iTween.EaseType.easeOutSine)
		);
		
		yield return new WaitForSeconds(1f);
		
		iTween.CameraFadeDestroy();
	}
	
	private void OnUpdateCamHeight(float height) {
		camStartingHeight = height;
	}
	
	private void OnUpdateCamFoV(float fov) {
		base.camera.fieldOfView = fov;
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means a disabled component gets no input.
	/// inputElement is already set, because Awake runs before OnEnable.
	/// </summary>
	private void OnEnable() {
		inputElement.inputAction += HandleInputElementinputAction;
	}
	
	private void OnDisable() {
		inputElement.inputAction -= HandleInputElementinputAction;
	}
	
	private void HandleInputElementinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action == InputElement.InputAction.DOWN) {
			currentDownPos = input.GetPosition();
			
			if(isHighlightClick) {
				RaycastHit floorRayHit;
				Ray floorRay = mainCam.ScreenPointToRay(input.GetPosition());
				// 1 << layer index builds a mask holding only the Floor layer, and the ray stops
				// after 100 units.
				if(Physics.Raycast(floorRay, out floorRayHit, 100f, 1 << LayerMask.NameToLayer("Floor"))) {
					if(floorRayHit.transform != null) {
						HexVector hexVector = HexGrid.GetHexVectorAtLocation(floorRayHit.point);
						Hex hex = villageTerrain.hexGrid.GetHexAtHexVector(hexVector);
						
						if(hex != null) villageTerrain.hexGrid.RefreshHex(hex, Color.yellow);
					}
				}
			}
			
			// In these two modes, pressing any building keeps the current selection and returns
			// early. Pressing the already-selected building switches to moving it. Pressing empty
			// space falls through to ResetSelected.
			if(villageEditorUI.mode == SectionEditorMode.PLACEABLE_MOVING || villageEditorUI.mode == SectionEditorMode.PLACEABLE_SELECTED) {
				RaycastHit villageRayHit;
				Ray villageRay = mainCam.ScreenPointToRay(input.GetPosition());
				
				if(Physics.Raycast(villageRay, out villageRayHit, 100f, 1 << LayerMask.NameToLayer("Placeable"))) {
					VillageBuilding vBuilding = villageRayHit.collider.gameObject.GetComponent<VillageBuilding>();
					
					if(selectedVillageBuildingId == vBuilding.uid) {
						villageEditorUI.ChangeMode(SectionEditorMode.PLACEABLE_MOVING);
					}
					
					return;
				}
			}
			
			ResetSelected();
			
			return;
		} else if(action == InputElement.InputAction.MOVE) {
			// Previous position minus current position. If the pointer moves from x 100 to x 130,
			// dragAmountX is -30, and subtracting it moves itemRootScreenPos 30 to the right along
			// with the pointer.
			float dragAmountX = currentDownPos.x - input.GetPosition().x;
			float dragAmountY = currentDownPos.y - input.GetPosition().y;
			
			if(villageEditorUI.mode == SectionEditorMode.PLACEABLE_MOVING) {
				itemRootScreenPos.x -= dragAmountX;
				itemRootScreenPos.y -= dragAmountY;
				
				RaycastHit hit;
	            Ray ray = mainCam.ScreenPointToRay(itemRootScreenPos);

                // If the dragged point leaves the floor, the building stays put, but
                // itemRootScreenPos keeps its new value.
                if(!Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Floor"))) return;
				
				if(hit.transform == null) return;

                villageTerrain.hexGrid.HandleInputMove(hit.point, selectedObject);
			}
			
			// Updated in every mode, so the next MOVE again gets a change between two events.
			currentDownPos = input.GetPosition();
		} else if(action == InputElement.InputAction.UP) {
			currentDownPos = input.GetPosition();
			
			RaycastHit villageRayHit;
			Ray villageRay = mainCam.ScreenPointToRay(input.GetPosition());
			
			// Releasing over any building selects it, even at the end of a drag. Releasing over
			// nothing keeps the current selection.
			if(!Physics.Raycast(villageRay, out villageRayHit, 100f, 1 << LayerMask.NameToLayer("Placeable"))) return;
			
			if(villageRayHit.transform == null) return;
			
			SelectVillageBuilding(villageRayHit.collider.gameObject.GetComponent<VillageBuilding>(), SectionEditorMode.PLACEABLE_SELECTED);
			
			itemRootScreenPos = mainCam.WorldToScreenPoint(villageTerrain.hexGrid.GetHexAtHexVector(selectedObject.hexPosition).globalLoc);
			return;			
		}
	}
	
	public void SetScrollPosition(float per) {
		// For example, with limits 16 and 29, per 0.5 gives 6.5.
		targetNavScrollPos = (maxScrollPos - minScrollPos) * per;
	}
	
	public void SelectVillageBuilding(VillageBuilding villageBuilding, SectionEditorMode mode) {		
		// The old highlight is cleared first. Passing null only deselects: it leaves the UI mode
		// and selectedVillageBuildingId unchanged.
		if(selectedObject != null) {
			villageTerrain.hexGrid.ResetHighlight(selectedObject);
		}
			
		selectedObject = villageBuilding;
		
		if(selectedObject != null) {		
			selectedVillageBuildingId = villageBuilding.uid;

			villageEditorUI.ChangeMode(mode);
			
			// Anchors later drags to the screen position of the building's hex.
			itemRootScreenPos = mainCam.WorldToScreenPoint(villageTerrain.hexGrid.GetHexAtHexVector(selectedObject.hexPosition).globalLoc);
			
			villageTerrain.hexGrid.SetHighlight(selectedObject);
		}
	}
	
	public Vector3 GetCameraLookLocation() {
		RaycastHit floorRayHit;
		// Screen y runs up from the bottom, so the ray passes three fifths of the way up. On a
		// 1080-pixel screen that is y 648. On a miss the method returns Vector3.zero.
		Ray floorRay = mainCam.ScreenPointToRay(new Vector2(Screen.width / 2f, (Screen.height / 5f) * 3f));
		if(Physics.Raycast(floorRay, out floorRayHit, 100f, 1 << LayerMask.NameToLayer("Floor"))) {
			return floorRayHit.point;
		}
		
		return Vector3.zero;
	}
	
	public Vector3 GetCentralFloorLocation() {
		RaycastHit floorRayHit;
		// Integer division here, so a screen 1081 pixels wide gives x 540.
		Ray floorRay = mainCam.ScreenPointToRay(new Vector2(Screen.width/2, (Screen.height)/2));
		if (!Physics.Raycast(floorRay, out floorRayHit, 100f, 1 << LayerMask.NameToLayer("Floor"))) {
			return Vector3.zero;
		}

		RaycastHit doubleHit;
		// A second ray, cast straight down from 20 units above the rounded x and z, snaps the
		// result to whole grid coordinates at floor height. The direction's x and z stay at their
		// default 0. If this ray misses, the first hit is returned.
		if (Physics.Raycast(new Ray(new Vector3 {
			// Stay in a chosen tile x and z,
			x = Mathf.Round(floorRayHit.point.x) ,
			// But start above the hit point on the y-axis
			y = floorRayHit.point.y + 20f,
			z = Mathf.Round(floorRayHit.point.z)
		}, new Vector3 {
			// Go downward to the ground
			y = -1
		}), out doubleHit, 100f, 1 << LayerMask.NameToLayer("Floor"))) {
			return doubleHit.point;
		}
		return floorRayHit.point;
	}
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the pan speed does not
	/// depend on the frame rate.
	/// </summary>
	void FixedUpdate() {
		float sMove;

		switch(camMode) {
			case CameraMode.PAN:
				sMove = Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime;
				targetZoom += sMove;
				targetZoom += zoomRate;
			
				if(targetZoom < 0f) {
					targetZoom = 0f;
				} else if(targetZoom > maxZoom)
					targetZoom = maxZoom;
			
				// zoom moves a tenth of the way toward targetZoom and then loses 5 percent. With
				// zoom 0 and target 10 it becomes 1 and then 0.95.
				zoom -= (zoom - targetZoom) / 10f;
				zoom *= 0.95f;
				
				float cmSpeed = 20f;
				
				transform.Translate(new Vector3(-Input.GetAxis("Horizontal") * Time.deltaTime * cmSpeed, 0, -Input.GetAxis("Vertical") * Time.deltaTime * cmSpeed), Space.World);
				// Scrolling moves the camera along its forward direction rather than changing the
				// field of view.
				transform.Translate(transform.forward * (sMove * 100), Space.World);

				break;
		}	
	}
	
	public void RotateSelected(int dir) {
		if(selectedObject != null) villageTerrain.hexGrid.RotateHexEntity(selectedObject, dir);
	}
	
	public void DeleteSelected() {
		if(selectedObject != null) {
			// The building is removed from the scene manager and the grid before Destroy, which
			// takes effect at the end of the frame.
			VillageSceneManager.instance.RemoveVillageBuilding(selectedObject);
			villageTerrain.hexGrid.RemoveHexEntity(selectedObject);
			Destroy(selectedObject.gameObject);
		}
	}
	
	public void ResetSelected() {
		if(selectedObject != null) {
			villageTerrain.hexGrid.ResetHighlight(selectedObject);
		}
		
		selectedObject = null;
				
		// Always returns the UI to PAN mode and sets the id to 0, meaning nothing is selected.
		villageEditorUI.ChangeMode(SectionEditorMode.PAN);
			
		selectedVillageBuildingId = 0;
	}
}
