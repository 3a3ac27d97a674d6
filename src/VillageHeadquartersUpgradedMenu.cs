/*
 * Popup shown after a headquarters upgrade. It lays out an icon for each building the new level
 * unlocks, in a row centred on the holder, then passes the current level to
 * VerifyLevelNotification. Only the ok button closes it.
 */
using System.Collections;
using Client;
using Client.Data.Codex;
using UnityEngine;

public class VillageHeadquartersUpgradedMenu : Window2
{
	public GameObject buildingIconPrefab;
	public Transform iconHolder;
	public tk2dTextMesh subTitleLabel;
	public InputElement okButton;

	private VillageHeadquartersUpgradedMenuParams param;

	private bool isCallConfirm = false;
	
	protected override void Enable()
	{
		okButton.inputAction += HandleinputAction;
		// Background presses reach the handler but close nothing.
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		okButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.PRESS)
		{
			if (element == okButton)
			{
				CloseSelf();
			}
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as VillageHeadquartersUpgradedMenuParams;
		
		var newBuildings = ClientManager.client.userData.village.GetHeadquarters().GetNewBuildingsFromCurrentLevel();
		// The subtitle appears only if the level unlocks at least one building.
		subTitleLabel.gameObject.SetActive(newBuildings.Count > 0);
		
		float gapX = 27;
		// The start offset centres the row: with 3 icons and a gap of 27, x runs -27, 0, 27; a
		// single icon sits at 0.
		float curX = - (gapX / 2) * (newBuildings.Count - 1);
		foreach (VillageBuildingInfo building in newBuildings)
		{
			GameObject go = (GameObject)Instantiate(buildingIconPrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = iconHolder;
			go.transform.localPosition = new Vector3(curX, 0, 0);
			go.transform.localScale = Vector3.one;
			VillageHeadquartersUpgradedItem icon = go.GetComponent<VillageHeadquartersUpgradedItem>();
			icon.Init(building);
			curX += gapX;
		}
		ClientManager.client.userData.village.GetHeadquarters().VerifyLevelNotification(ClientManager.client.userData.village.GetHeadquarters().level);
		
		OnOpenComplete ();
		yield break;
	}
}
