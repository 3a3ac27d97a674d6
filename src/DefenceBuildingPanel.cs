/*
 * A panel that shows a placeable's name and a model preview rendered by a separate item camera.
 * InitPreviewSmall stores the panel camera and the preview and picks the preview's first light.
 * SetItemCam supplies the item camera. From then on, LateUpdate moves that camera's viewport to
 * follow the model's screen position and widens its field of view on taller screens.
 * InitPreviewSmall must run before SetItemCam, because LateUpdate uses panelCam as soon as itemCam
 * is set.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;

public class DefenceBuildingPanel : MonoBehaviour {

	public tk2dTextMesh nameLabel;
	public Transform modelHolder;
	[HideInInspector]
	public PlaceablePreviewSmall placeablePreviewSmall;
	protected PlaceableInfo placeableInfo;

	public Light light {
		get; private set;
	}
	public float startFoV;

	private Camera panelCam;
	private Camera itemCam;
	private DefenceBuildSelectItemMenu parentMenu;
	public bool isLocked;

	public virtual void SetPlaceableInfo(PlaceableInfo placeableInfo) {
		this.placeableInfo = placeableInfo;
		nameLabel.text = placeableInfo.name.ToUpper();
		nameLabel.Commit();
	}

	public void InitPreviewSmall(Camera panelCam, PlaceablePreviewSmall placeablePreviewSmall) {
		this.panelCam = panelCam;
		this.placeablePreviewSmall = placeablePreviewSmall;

		Light[] lights = placeablePreviewSmall.GetComponentsInChildren<Light>(true);
		if(lights.Length > 0) {
			// This is the first Light among the preview's children, inactive ones included, and it
			// stays null if there is none.
			light = lights[0];
		}

	}

	/// <summary>
	/// This is the reference height-to-width ratio, 9/16 = 0.5625, against which the field of view
	/// is adjusted.
	/// </summary>
	private float startAsp = (float)9/(float)16;
	public void SetItemCam(DefenceBuildSelectItemMenu parentMenu, Camera itemCam) {
		this.parentMenu = parentMenu;
		this.itemCam = itemCam;
	}

	public void LateUpdate() {
		if(itemCam == null) {
			return;
		}

		float asp = (float)Screen.height/(float)Screen.width;
		Rect camRect = itemCam.rect;
		float panelXPos = this.transform.position.x;
		Vector3 screenPoint = panelCam.WorldToScreenPoint(modelHolder.position);
		// The model's screen x is mapped to a viewport x from -1 to 1: the left edge gives -1, the
		// centre gives 0 and the right edge gives 1.
		camRect.x = -1f + (screenPoint.x/Screen.width) * 2f;
		itemCam.rect = camRect;

		// A 1920×1080 screen (ratio 0.5625) keeps startFoV, while a 1024×768 screen (ratio 0.75)
		// adds 0.1875 × 80 = 15.
		itemCam.fieldOfView = startFoV + (asp - startAsp) * 80f;
	}
}
