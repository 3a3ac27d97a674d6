/*
 * Preview panel for placing a new building. SetVillageBuildingInfo reads the level-0 gold cost and
 * time into the labels and sets up hint arrows. Clicking place runs PlaceBuilding, which checks
 * for a free build slot and then gold before raising OnPlace. A failed check shows an overlay that
 * can retry PlaceBuilding.
 */
using UnityEngine;
using Client.Data.Codex;

public class VillageBuildingPreviewPanel_Active : VillageBuildingPreviewPanel
{
	public InputElement placeButton;
	public UICurrencyText costLabel;
	public UITimeText timeLabel;

	public event System.Action<PlaceableInfo.Category> OnSelectCategory;
	public event System.Action<VillageBuildingInfo> OnPlace;

	private bool canAfford = true;

	private int goldCost;
	
	private void OnEnable()
	{
		placeButton.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		placeButton.inputAction -= HandleinputAction;	
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Input on the place button cancels the inputs of every main-camera handler, whatever the
		// action, before clicks are checked.
		GlobalCameraInputHandler.FindAll(delegate (GlobalCameraInputHandler cam)
		    {
			return cam.CompareTag("MainCamera");
		}).ForEach(delegate (GlobalCameraInputHandler cam)
		    {
			cam.CancelInputs();
		});

		if (action == InputElement.InputAction.CLICK)
		{
			if (element == placeButton)
			{
				PlaceBuilding();
			}
		}
	}

	void PlaceBuilding()
	{
		// The build-slot check comes before the gold check, and FailCanBuildUpgrade is given
		// PlaceBuilding to retry with.
		if(Client.ClientManager.client.userData.village.CanBuildOrUpgradeBuilding())
		{
			if(Client.ClientManager.client.userData.resources.gold.CanSpend(goldCost))
			{
				if(OnPlace != null)
				{
					OnPlace(villageBuildingInfo);
				}
			}
			else
			{
				int goldNeeded = goldCost - Client.ClientManager.client.userData.resources.gold.GetAmount();
				// The shortfall is the cost minus the gold held, and confirming the overlay calls
				// PlaceBuilding again.
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams(){goldNeeded = goldNeeded, goldMessage = "build a " + villageBuildingInfo.name, confirmFunc = PlaceBuilding});
			}
		}
		else
		{
			Client.ClientManager.client.userData.village.FailCanBuildUpgrade(PlaceBuilding);
		}
	}

	public override void SetVillageBuildingInfo (VillageBuildingInfo villageBuildingInfo)
	{
		base.SetVillageBuildingInfo(villageBuildingInfo);

		// Only the first level's Gold cost is used, floored to an int.
		goldCost = Mathf.FloorToInt(villageBuildingInfo.levels[0].costs.Find(delegate(Cost obj) {
			return obj.type == Cost.Type.Gold;
		}).amount);

		// A zero cost or zero time hides its label instead of showing a value.
		if(goldCost > 0)
		{
			costLabel.UpdateValue(goldCost);
		}
		else
		{
			costLabel.gameObject.SetActive(false);
		}

		if(villageBuildingInfo.levels[0].time > 0)
		{
			timeLabel.UpdateValue(villageBuildingInfo.levels[0].time.FormatTimeLeftShort());
		}
		else
		{
			timeLabel.gameObject.SetActive(false);
		}

		reqLabel.gameObject.SetActive(false);

		// The headquarters and the armoury get the same hint arrow on the place button, shown 0.5
		// seconds after the standard delay.
		if (villageBuildingInfo.id == VillageBuildingIDs.HEADQUARTERS)
		{
			GlobalAssetManager.GetInstance().ShowHintArrow(placeButton, HintArrow.DELAY + 0.5f, placeButton.transform, HintArrow.Rotation.LEFT, new Vector3(24, -3, 0), new Vector3(-2, 0, 0), Vector3.one);
		}
		else if (villageBuildingInfo.id == VillageBuildingIDs.ARMOURY)
		{
			GlobalAssetManager.GetInstance().ShowHintArrow(placeButton, HintArrow.DELAY + 0.5f, placeButton.transform, HintArrow.Rotation.LEFT, new Vector3(24, -3, 0), new Vector3(-2, 0, 0), Vector3.one);
		}

		GameSceneSettings.currentHintType = HintArrow.Type.NONE;

		if (GameSceneSettings.currentHintType == HintArrow.Type.BUILD_ARCHITECT && villageBuildingInfo.id == VillageBuildingIDs.ARCHITECT)
		{
			GameSceneSettings.currentHintType = HintArrow.Type.NONE;
			GlobalAssetManager.GetInstance().HideHintArrow();
		}

		if(goldCost > Client.ClientManager.client.userData.resources.gold.GetAmount())
		{
			canAfford = false;
		}
	}
}
