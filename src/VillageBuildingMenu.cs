/*
 * Base window for a single village building. On open it builds an info panel and a status panel
 * from prefabs, looks up the building whose id is in villageBuildingId, and listens for that
 * building's status changes. A coroutine refreshes both panels once a second until close, when it
 * is stopped and the status listener is removed. The subclasses shown set the id in Awake and
 * extend InitPanels, HandleOnInfoPanelUpdated and RefreshContent to drive their own panels.
 */
using UnityEngine;
using System.Collections;
using Client;

public class VillageBuildingMenu : Window2
{
	public InputElement closeButton;
	public Transform infoPanelHolder;
	public GameObject infoPanelPrefab;
	protected VillageBuildingInfoPanel infoPanel;
	public GameObject statusInfoPrefab;
	public Transform statusInfoHolder;
	protected VillageBuildingStatusInfo statusInfo;
	/// <summary>
	/// Read in ProcessOpen to look up the building, so it must be set before the window opens; the
	/// subclasses here assign it in Awake.
	/// </summary>
	protected int villageBuildingId;
	protected Client.Data.VillageBuildingDef buildingDef;
	/// <summary>
	/// The status panel's resting position and the spot 50 units below it; the panel slides between
	/// them as the building leaves or returns to Idle.
	/// </summary>
	protected Vector3 animateInStatusPos;
	protected Vector3 animateOutStatusPos;
	protected VillageBuildingMenuParams param;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
	}
	
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// Presses are dropped while the hint arrow's IsActive reports true for this element.
		if (GlobalAssetManager.GetInstance().hintArrow.IsActive(element))
			return;

		if (action == InputElement.InputAction.PRESS)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}

	
	protected override void AnimateIn (float len)
	{
		Vector3 toPos = mainUI.transform.localPosition;
		toPos.x += 150;
		// MoveFrom starts mainUI 150 units right of its current local position and eases it back
		// over half a second.
		iTween.MoveFrom(mainUI, iTween.Hash("time", 0.5f, "position", toPos, "islocal", true, "easetype", iTween.EaseType.easeOutQuart));
		mainUI.transform.localPosition = toPos;
		
		Debug.Log("---buildingDef.status.type:" + buildingDef.status.type);
		// The status panel starts parked below its holder, so it only slides into view for a
		// building that is not Idle.
		if (buildingDef.status.type != Client.Data.VillageBuildingStatusDef.Type.Idle)
			AnimateStatusPanelIn();	
	}

	protected void AnimateStatusPanelIn ()
	{
		iTween.MoveTo (statusInfo.gameObject, iTween.Hash("time", 0.5f, "position", animateInStatusPos, "islocal", true, "easetype", iTween.EaseType.easeOutQuart));
	}
	
	protected override void AnimateOut ()
	{
		// Both slides last 0.5 s; animateOutLen is the length field inherited from Window2.
		animateOutLen = 0.5f;

		Vector3 toPos = mainUI.transform.localPosition;
		toPos.x += 150;
		
		iTween.MoveTo(mainUI, iTween.Hash("time", animateOutLen, "position", toPos, "islocal", true, "easetype", iTween.EaseType.easeInQuart));

		AnimateStatusPanelOut();
	}

	private void AnimateStatusPanelOut ()
	{
		animateOutLen = 0.5f;
		iTween.MoveTo(statusInfo.gameObject, iTween.Hash("time", animateOutLen, "position", animateOutStatusPos, "islocal", true, "easetype", iTween.EaseType.easeInQuart));
	}
	
	protected override IEnumerator ProcessClose ()
	{
		// Stopped by name, matching the string form of StartCoroutine in ProcessOpen; without this
		// the once-a-second refresh would keep running after close.
		StopCoroutine("CheckUpdates");
		buildingDef.OnStatusChange -= HandleOnStatusChange;
		return base.ProcessClose ();
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as VillageBuildingMenuParams;

		//status info
		GameObject statusInfoGO = (GameObject)Instantiate(statusInfoPrefab, Vector3.zero, Quaternion.identity);
		statusInfoGO.transform.parent = statusInfoHolder;
		statusInfoGO.transform.localPosition = Vector3.zero;
		statusInfoGO.transform.localScale = Vector3.one;
		statusInfo = statusInfoGO.GetComponent<VillageBuildingStatusInfo>();
		Vector3 pos = statusInfo.transform.localPosition;
		animateInStatusPos = pos;
		// The panel was just placed at (0,0,0), so the in position is (0,0,0) and the out position
		// is (0,-50,0), where the panel waits until AnimateStatusPanelIn runs.
		pos.y-=50;
		animateOutStatusPos = pos;
		statusInfo.transform.localPosition = animateOutStatusPos;
		
		//info panel
		GameObject infoPanelGO = (GameObject)Instantiate(infoPanelPrefab, Vector3.zero, Quaternion.identity);
		infoPanelGO.transform.parent = infoPanelHolder;
		infoPanelGO.transform.localPosition = Vector3.zero;
		infoPanelGO.transform.localScale = Vector3.one;
		infoPanel = infoPanelGO.GetComponent<VillageBuildingInfoPanel>();

		// Get building data
		buildingDef = ClientManager.client.userData.village.GetBuildingById(villageBuildingId);
		buildingDef.OnStatusChange += HandleOnStatusChange;

		InitPanels ();

		infoPanel.OnUpdated += HandleOnInfoPanelUpdated;

		StartCoroutine("CheckUpdates");

		OnOpenComplete ();
		if (VillageSceneManager.instance != null)
		{
			VillageSceneManager.instance.villageEditorUI.OnOpenVillageWindow();
		}
		yield break;
	}

	protected virtual void InitPanels ()
	{
		infoPanel.Init (buildingDef, (Window2)this, param.hintType);
		statusInfo.Init (buildingDef);

	}
	
	protected virtual void HandleOnInfoPanelUpdated()
	{

	}

	private void HandleOnStatusChange (Client.Data.VillageBuildingStatusChange changeInfo)
	{
		// An upgrade has started, so the info panel's upgrade details are hidden.
		if (changeInfo.newStatus == Client.Data.VillageBuildingStatusDef.Type.Upgrading)
			infoPanel.ToggleUpgradeDetails(false);
		
		if (changeInfo.newStatus == Client.Data.VillageBuildingStatusDef.Type.Idle)
		{
			// A negative level on returning to Idle closes the window; otherwise the status panel
			// slides back down.
			if (buildingDef.level < 0)
				CloseSelf();
			else
				AnimateStatusPanelOut();
		}
		else
			AnimateStatusPanelIn();
		
		RefreshContent();
	}

	
	IEnumerator CheckUpdates()
	{
		while (true)
		{
			RefreshContent();
			yield return new WaitForSeconds(1);
		}
	}

	protected virtual void RefreshContent()
	{
		// The info panel is refreshed only while open, the status panel on every tick.
		if (infoPanel.isOpen)
			infoPanel.RefreshDisplay();
			
		statusInfo.RefreshDisplay();
	}
}
