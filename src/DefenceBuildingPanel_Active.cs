/*
 * Shows one unlocked defence type in the building menu and lets the player place it.
 * SetPlaceableInfo works out the highest available level, its credit cost, whether the remaining
 * credits cover it and whether the category limit is reached. It keeps these in fields that the
 * click handler reads later. A place click then shows the limit window, starts placing the defence
 * from the hand at that level and closes the core window, or opens a not-enough-credits alert. The
 * info button opens the info menu for the same type.
 */
using UnityEngine;
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefenceBuildingPanel_Active : DefenceBuildingPanel
{
	public tk2dTextMesh levelLabel;
	public InputElement placeButton;
	public InputElement infoButton;
	public tk2dTextMesh costLabel;

	public GeekSprite placeButtonSprite;

	/// <summary>
	/// Set by SetPlaceableInfo; when true, a place click opens the limit window instead of placing.
	/// </summary>
	private bool isLimitReached;
	/// <summary>
	/// Zero-based index into placeableInfo.levels of the highest available level; the labels show
	/// it plus one.
	/// </summary>
	private int maxLevel;
	/// <summary>
	/// Set false in SetPlaceableInfo when the level's cost exceeds the remaining credits.
	/// </summary>
	private bool canAfford = true;

	public event Action<PlaceableInfo.Category> OnSelectCategory;

	void OnEnable()
	{
		placeButton.inputAction += HandleinputAction;
		infoButton.inputAction += HandleinputAction;
	}

	void OnDisable()
	{
		placeButton.inputAction -= HandleinputAction;
		infoButton.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Input on an element that the hint arrow reports as active is dropped here.
		if(GlobalAssetManager.GetInstance().hintArrow.IsActive(element))
			return;

		if(action == InputElement.InputAction.RELEASE && input.IsConsideredClick())
		{
			if(element == placeButton)
			{
				if(isLimitReached)
				{
					WindowManager2.GetInstance().ShowDefenceLimitReached(placeableInfo);
				}
				else if(canAfford)
				{
					// Tracking
					TrackingManager.Track("PlaceDefence", placeableInfo.type.ToString());
					TrackingManager.TrackGAEvent("Editor", "Place Defence", placeableInfo.type.ToString());

					// Grab from hand
					GameSceneManager.instance.GeneratePlaceableByHandByPlaceableState(new PlaceableStateDef() { placeableType = placeableInfo.type, level = maxLevel });

					// Close window
					WindowManager2.GetInstance(WindowManagerType.CORE).CloseWindow();
				}
				else
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{ 
						title = "OOPS", 
						message = "You don't have enough credits left to place a Level " + (maxLevel + 1) + " " + placeableInfo.name, 
						but1Text = "OK", 
					});
				}
			}
			else if(element == infoButton)
			{
				WindowManager2.GetInstance().OpenWindow<PlaceableInfoMenu>(new PlaceableInfoMenuParams() { placeableInfo = placeableInfo, showTutorial = GameSceneManager.instance.IsInTutorial() });
			}
		}
	}

	public override void SetPlaceableInfo (PlaceableInfo placeableInfo)
	{
		isLocked = false;
		
		base.SetPlaceableInfo (placeableInfo);

		// Level label
		int minLevel = 1;
		maxLevel = placeableInfo.GetMaxAvailableLevel();
		// Example: GetMaxAvailableLevel returning 2 gives "Level 1-3", while returning 0 gives
		// just "Level 1".
		levelLabel.text = "Level " + minLevel + (maxLevel + 1 > minLevel ? "-" + (maxLevel + 1) : string.Empty);
		levelLabel.Commit();

		// Cost label
		costLabel.text = placeableInfo.levels[maxLevel].credits.ToString();

		// Cost label grey if not able to afford
		if(placeableInfo.levels[maxLevel].credits > GameSceneManager.instance.credits.GetRemainingAmount())
		{
			canAfford = false;
		}
		if(!canAfford)
		{
			costLabel.color = Color.grey;
		}

		// Check if user has already used up limit for this type of defence
		int categoryLimit = -1;
		if(GameSceneSettings.defence.GetLevelInfo() != null)
			categoryLimit = GameSceneSettings.defence.GetLevelInfo().GetCategoryLimit(placeableInfo.category);
		int categoryCount = GameSceneManager.instance.GetPlaceableCountByCategory(placeableInfo.category);
		// A limit of -1, which is also kept when no level info exists, means no limit. A limit of
		// 3 with 3 already placed marks it reached and turns the cost red, overriding grey.
		isLimitReached = categoryLimit > -1 && categoryCount >= categoryLimit;
		if(isLimitReached)
		{
			costLabel.color = Color.red;
		}

		costLabel.Commit();
	}
}
