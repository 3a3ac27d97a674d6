/*
 * A boost row with level controls. Init stores the boost and the credit cost of the boost it would
 * replace, fills the title, credits and icon, and records the starting level as the ceiling. The
 * downgrade and upgrade buttons change the BoostDef in place and call Refresh. Refresh greys the
 * cost when it exceeds the credits available, and shows each button only while a step in that
 * direction is allowed.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class BoostIconFull : MonoBehaviour {
	public InputElement inputElement;
	public InputElement iconInputElement;

	public GeekSprite background;
	public MeshRenderer itemIcon;

	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh creditsLabel;
	
	public BoostDef boostDef { get; private set; }

	public InputElement downgradeButton;
	public InputElement upgradeButton;

	/// <summary>
	/// The boost's level at Init; upgrades are shown only while below it.
	/// </summary>
	int maxBoostLevel;

	/// <summary>
	/// Added to the remaining credits when judging affordability, since this cost would be given
	/// back when the boost is swapped.
	/// </summary>
	int existingBoostCreditCost;

	void OnEnable() {
		iconInputElement.inputAction += HandleinputAction;
		downgradeButton.inputAction += HandleinputAction;
		upgradeButton.inputAction += HandleinputAction;
	}

	void OnDisable() {
		iconInputElement.inputAction -= HandleinputAction;
		downgradeButton.inputAction -= HandleinputAction;
		upgradeButton.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Any UP event acts here, with no click check. Downgrade and Upgrade change the shared
		// BoostDef passed to Init.
		if(action == InputElement.InputAction.UP) {
			if(element == iconInputElement) {
				WindowManager2.GetInstance().OpenWindowOverlay<BoostDefMenu>(new BoostDefMenuParams { boostDef = boostDef });
			} else if(element == downgradeButton) {
				boostDef.Downgrade();
				Refresh();
			} else if(element == upgradeButton) {
				boostDef.Upgrade();
				Refresh();
			}
		}
	}

	public void Init(BoostDef boostDef, int existingBoostCreditCost) {
		this.boostDef = boostDef;
		this.existingBoostCreditCost = existingBoostCreditCost;
		BoostInfo boostDefInfo = boostDef.GetInfo();
		BoostLevel boostDefLevelInfo = boostDef.GetLevelInfo();

		string iconSprite = "icon_info";
		if(boostDef != null) {
			iconSprite = BoostInfo.GetIconSprite(boostDefInfo.id);

			titleLabel.text = boostDefInfo.name.ToUpper();
			titleLabel.Commit();

			creditsLabel.text = boostDefLevelInfo.credits.ToString();
			creditsLabel.Commit();

			itemIcon.material.mainTexture = Resources.Load(Client.Data.Codex.BoostInfo.GetIconSprite(boostDef.boostId)) as Texture2D;
		}

		// Set after the labels, from the level the boost has when passed in.
		maxBoostLevel = boostDef.level;
		Refresh();
	}

	void Refresh() {
		levelLabel.text = "L" + boostDef.displayLevel;

		var cost = boostDef.GetLevelInfo().credits;
		creditsLabel.text = cost.ToString();

		// Cost 50 with 30 credits remaining and an existing cost of 25 compares 50 > 55, which is
		// false, so the label stays white.
		if(cost > GameSceneManager.instance.credits.GetRemainingAmount() + existingBoostCreditCost) {
			creditsLabel.color = Color.gray;
		} else {
			creditsLabel.color = Color.white;
		}

		levelLabel.Commit();
		creditsLabel.Commit();
		
		// Downgrade shows above level 0. Upgrade shows only below the level recorded at Init, so
		// levels can be lowered and raised back but never past where they started.
		downgradeButton.gameObject.SetActive(boostDef.level > 0);
		upgradeButton.gameObject.SetActive(boostDef.level < maxBoostLevel);
	}
}
