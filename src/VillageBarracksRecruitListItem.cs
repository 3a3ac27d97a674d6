/*
 * Draws one row of the barracks recruit list for a single unit type and handles its recruit
 * button. Init stores the UnitStateDef and calls Refresh, which switches between an unlocked
 * layout (level, gold cost, recruit time) and a locked layout (requirement text). A click on the
 * button runs RecruitUnit. RecruitUnit checks that a camp exists, that it has room, that the
 * requirements are met and that gold suffices, in that order, before asking the barracks to
 * recruit. A gold shortfall opens a buy-gold overlay whose callback retries the whole sequence.
 */
using Client;
using Client.Data;
using Client.Data.Codex;

using UnityEngine;

public class VillageBarracksRecruitListItem : MonoBehaviour
{
	public tk2dTextMesh titleLabel;
	public UICurrencyText costLabel;

	public UITimeText timeLabel;

	public tk2dTextMesh reqLabel1;
	public tk2dTextMesh reqLabel2;
	public tk2dTextMesh infoLabel;
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	public UnitIcon unitIcon;
	public BarracksRecruitButton recruitButton;
	public tk2dTextMesh recruitButtonLabel;
	/// <summary>
	/// Must be set through Init before Refresh or RecruitUnit run, since both dereference it.
	/// </summary>
	public UnitStateDef unitStateDef;

	void OnEnable()
	{
		recruitButton.inputElement.inputAction += HandleinputAction;
	}

	void OnDisable ()
	{
		recruitButton.inputElement.inputAction -= HandleinputAction;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.SELECT)
		{
			// Only SELECT events that the input counts as a click start recruiting.
			if (input.IsConsideredClick())
			{
				if (element == recruitButton.inputElement)
				{
					RecruitUnit();
				}
			}
		}
	}
	
	void RecruitUnit ()
	{
		UnitInfo info = CodexUnits.instance.Get(unitStateDef.unitType);
		
		// A missing camp, or one with a level below zero, counts as no camp; the early return
		// keeps the capacity check below from reading a null camp.
		if (ClientManager.client.userData.village.GetTrainingCamp() == null || ClientManager.client.userData.village.GetTrainingCamp().level < 0)
		{
			
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
				{
					title = "OOPS",
					message = "You need to build a Camp before you can recruit troops!",
					but1Text = "OK",
					but1Colour = Color.white,
				}
			);
			return;
		}
		
		
		
		
		
		
		// Room is judged on troops already in the camp plus units still recruiting in the
		// barracks. With a capacity of 20 and 15 in camp, 4 recruiting gives 19 and passes, while
		// 5 recruiting gives 20 and fails.
		if (ClientManager.client.userData.village.GetTrainingCamp().GetTotalTroops() + ClientManager.client.userData.village.GetBarracks().GetTotalRecruitingUnits() < (ClientManager.client.userData.village.GetTrainingCamp().GetLevelInfo() as TrainingCampLevel).capacity)
		{
			if (Requirement.HasRequirements(ClientManager.client.userData, unitStateDef.GetLevelInfo().requirements))
			{
				// The gold price comes from recruitCosts at the unit's current level; only gold is
				// checked before recruiting.
				int goldCost = unitStateDef.GetLevelInfo().recruitCosts.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;
								
				if (ClientManager.client.userData.resources.gold.CanSpend(goldCost))
				{
					ClientManager.client.userData.village.GetBarracks().RecruitUnit(unitStateDef);

				}
				else
				{
					// For example, a price of 300 with 250 held asks the player for 50.
					int diffGold = goldCost - ClientManager.client.userData.resources.gold.GetAmount();
					
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
						{
							goldNeeded = diffGold,
							goldMessage = "recruit a " + info.name,
							confirmFunc = delegate() {
								// The retry re-checks camp, capacity and requirements as well as
								// gold.
								RecruitUnit ();
							}
						}
					);
					
				}
			}
			else
			{

				WindowManager2.GetInstance (WindowManagerType.CORE).OpenWindowOverlay<AlertMenu> (new AlertMenuParams () {
					title = "NOT YET!",
					message = "You need a " + unitStateDef.GetLevelInfo().requirements[0].GetText() + " to recruit a " + info.name,
					but1Text = "OK",
					but1Colour = Color.white,
				}
				);

			}
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
				{
					title = "CAMP FULL!",
					message = "You can't recruit any more troops because your Camp is full!",
					but1Text = "OK",
					but1Colour = Color.white,
				}
			);
		}
	}
	
	public void Init (UnitStateDef unitStateDef)
	{
		this.unitStateDef = unitStateDef;
		Refresh();
	}
	
	public void Refresh ()
	{
		UnitInfo info = CodexUnits.instance.Get (unitStateDef.unitType);

		titleLabel.text = info.name.ToUpper ();
		titleLabel.Commit ();

		// Whether the unit is unlocked selects which set of labels is shown and which background
		// colour is used.
		bool unlocked = unitStateDef.IsUnlocked ();

		recruitButton.Refresh (unlocked);

		if (unlocked)
		{
			infoLabel.text = "LEVEL " + unitStateDef.displayLevel;

			UnitLevel levelInfo = unitStateDef.GetLevelInfo ();
			
			reqLabel1.gameObject.SetActive(false);
			reqLabel2.gameObject.SetActive(false);
			recruitButtonLabel.gameObject.SetActive(true);

			int goldCost = levelInfo.recruitCosts.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;
			costLabel.UpdateValue (goldCost);
			costLabel.gameObject.SetActive(true);

			timeLabel.UpdateValue(levelInfo.recruitTime.FormatTimeLeftShort());
			timeLabel.gameObject.SetActive(true);
			
			bgLeft.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgMid.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgRight.config.color = GameColours.UI_ITEM_UNLOCKED;
		}
		else
		{
			titleLabel.color = Color.gray;

			infoLabel.text = string.Empty;
			

			// The button stays visible when locked; its look for the locked state comes from the
			// Refresh call above.
			recruitButton.gameObject.SetActive(true);
			
			
			// The locked text always comes from the first requirement of level 0 in the codex,
			// split across two labels.
			reqLabel1.text = info.levels[0].requirements[0].GetText1().ToUpper();
			reqLabel1.Commit();
			reqLabel1.gameObject.SetActive(true);
			
			reqLabel2.text = info.levels[0].requirements[0].GetText2().ToUpper();
			reqLabel2.Commit();
			reqLabel2.gameObject.SetActive(true);
			
			costLabel.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
			
			recruitButtonLabel.gameObject.SetActive(false);
			
			bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
			bgMid.config.color = GameColours.UI_ITEM_LOCKED;
			bgRight.config.color = GameColours.UI_ITEM_LOCKED;
		}


	
		
		// Committed after both branches because either branch may change the text or colour of
		// these labels.
		titleLabel.Commit ();
		infoLabel.Commit ();

		// The background colours were changed through config, so the meshes are rebuilt to show
		// them.
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();


		// The icon gets a fresh single-unit collection at the unit's current type and level, shown
		// in view mode.
		unitIcon.Init(
			new UnitCollectionDef()
			{
				unitDef = new UnitDef(){type = unitStateDef.unitType, level = unitStateDef.level},
				amount = 1
			},
			UnitIcon.Mode.VIEW
		);
	
	}
}
