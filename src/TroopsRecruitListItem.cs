/*
 * Shows one unit type in the barracks recruit list and recruits it on click. Refresh checks
 * whether the unit is unlocked. An unlocked unit shows its level, gold cost and recruit time; a
 * locked one shows its first requirement's text and greyed colours. RecruitUnit goes through a
 * chain of checks on the player's training camp and barracks and opens an alert for the first one
 * that fails. If gold is short, the not-enough-gold overlay runs RecruitUnit again on confirm.
 */
using UnityEngine;
using System;

using Client;
using Client.Data.Codex;
using Client.Data;

public class TroopsRecruitListItem : MonoBehaviour {
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	public UnitIcon unitIcon;
	public BarracksRecruitButton recruitButton;
	public tk2dTextMesh recruitButtonLabel;
    public UnitStateDef unitStateDef;
	public tk2dTextMesh titleLabel;
	public UICurrencyText costLabel;
	public UITimeText timeLabel;
	public tk2dTextMesh reqLabel1;
	public tk2dTextMesh reqLabel2;
	public tk2dTextMesh infoLabel;

	void OnEnable(){
		this.recruitButton.inputElement.inputAction += this.HandleinputAction;
	}

	void OnDisable(){
		this.recruitButton.inputElement.inputAction -= this.HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.LEFT_UP && input.IsConsideredClick() && element == this.recruitButton.inputElement){
			this.RecruitUnit();
		}
	}
	
	/// <summary>
	/// The checks run in a fixed order: the camp exists, the per-type limit, the camp's capacity,
	/// the unit's requirements, then gold. Only the first failure is reported.
	/// </summary>
	private void RecruitUnit(){
		UnitInfo info = unitStateDef.GetInfo();
		
		// A missing camp or one with a negative level counts as not built.
		if(ClientManager.client.userData.village.GetTrainingCamp() == null || ClientManager.client.userData.village.GetTrainingCamp().level < 0){
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{title = "OOPS", message = "You need to build a Camp before you can recruit troops!", but1Text = "OK", but1Colour = Color.white});
			return;
		}
		
		int campMax = info.GetCampMax();
		TrainingCampDef campDef = ClientManager.client.userData.village.GetTrainingCamp();
		if(campDef.GetAmountOfTroops(this.unitStateDef.unitType) >= campMax){
			// The unit name gets an "s" when the limit is above one, for example "maximum of 3
			// Archers".
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{title = "LIMIT REACHED", message = "You already have the maximum of " + campMax + " " + info.name + (campMax > 1 ? "s" : string.Empty) + "!", but1Text = "OK"});
			return;
		}
		
		// Capacity counts troops already in the camp plus units still being recruited; with
		// capacity 10, 7 troops and 3 recruiting, the camp is full.
		if(ClientManager.client.userData.village.GetTrainingCamp().GetTotalTroops() + ClientManager.client.userData.village.GetBarracks().GetTotalRecruitingUnits() < ((TrainingCampLevel)ClientManager.client.userData.village.GetTrainingCamp().GetLevelInfo()).capacity){
			// Requirements are always taken from the unit's first level.
			if(Requirement.HasRequirements(ClientManager.client.userData, info.levels[0].requirements)){
				// Only the gold entry of the current level's recruit costs is used.
				int amount= this.unitStateDef.GetLevelInfo().recruitCosts.Find(obj => obj.type == Cost.Type.Gold).amount;
		
				if(ClientManager.client.userData.resources.gold.CanSpend(amount)){
					ClientManager.client.userData.village.GetBarracks().RecruitUnit(this.unitStateDef);
				}else{
					// The overlay asks for the shortfall: a cost of 100 with 60 gold on hand asks
					// for 40. Confirming runs RecruitUnit again, so every check is repeated.
					WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams{goldNeeded = (amount - ClientManager.client.userData.resources.gold.GetAmount()), goldMessage = "recruit a " + info.name, confirmFunc = RecruitUnit});
				}
			}else{
				// Only the first requirement's text goes into the message.
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{title = "NOT YET!", message = "You need a " + info.levels[0].requirements[0].GetText() + " to recruit a " + info.name, but1Text = "OK", but1Colour = Color.white});
			}
		}else{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{title = "CAMP FULL!", message = "You can't recruit any more troops because your Camp is full!", but1Text = "OK", but1Colour = Color.white});
		}
	}
	
	public void Init(UnitStateDef unitStateDef){
		this.unitStateDef = unitStateDef;

		Refresh();
	}
	
	public void Refresh(){
		// The unit info is looked up in CodexUnits by type here, while RecruitUnit gets it from
		// the state def.
		UnitInfo info = CodexUnits.instance.Get(this.unitStateDef.unitType);
		titleLabel.text = info.name.ToUpper();

		bool isUnlocked = this.unitStateDef.IsUnlocked();
		// The button sprite changes to gold or locked to match the unlock state.
		this.recruitButton.Refresh(isUnlocked);
		
		if(isUnlocked){
			infoLabel.text = "LEVEL " + this.unitStateDef.displayLevel;
			
			reqLabel1.gameObject.SetActive(false);
			reqLabel2.gameObject.SetActive(false);
			recruitButtonLabel.gameObject.SetActive(true);
			
			UnitLevel level = this.unitStateDef.GetLevelInfo();
			
			int amount = level.recruitCosts.Find(obj => obj.type == Cost.Type.Gold).amount;
			this.costLabel.UpdateValue(amount);
			this.costLabel.gameObject.SetActive(true);
			
			this.timeLabel.UpdateValue(level.recruitTime.FormatTimeLeftShort());
			this.timeLabel.gameObject.SetActive(true);
			
			bgLeft.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgMid.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgRight.config.color = GameColours.UI_ITEM_UNLOCKED;
		}else{
			// Only this branch changes the title colour, so it stays grey if the same row later
			// becomes unlocked.
			titleLabel.color = Color.gray;
			infoLabel.text = string.Empty;
			this.recruitButton.gameObject.SetActive(true);
			reqLabel1.text = info.levels[0].requirements[0].GetText1().ToUpper();
			reqLabel1.Commit();
			reqLabel1.gameObject.SetActive(true);
			reqLabel2.text = info.levels[0].requirements[0].GetText2().ToUpper();
			reqLabel2.Commit();
			reqLabel2.gameObject.SetActive(true);
			
			this.costLabel.gameObject.SetActive(false);
			this.timeLabel.gameObject.SetActive(false);
			recruitButtonLabel.gameObject.SetActive(false);
			
			bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
			bgMid.config.color = GameColours.UI_ITEM_LOCKED;
			bgRight.config.color = GameColours.UI_ITEM_LOCKED;
		}
		
		// Title and info labels are committed once after either branch sets their text.
		titleLabel.Commit();
		infoLabel.Commit();
		
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
		
		this.unitIcon.Init(new UnitCollectionDef(){unitDef = new UnitDef(){type = this.unitStateDef.unitType, level = this.unitStateDef.level}, amount = 1}, UnitIcon.Mode.VIEW);
	}
}
