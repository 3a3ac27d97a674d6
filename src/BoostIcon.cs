/*
 * A clickable boost slot on a placeable. Init stores id, boost, mode and an optional placeable and
 * then calls Refresh, which draws the level badge, background and icon texture. In EDIT and
 * LOCATION_EDIT a click opens DefenceSelectBoostMenu with candidate boosts, provided the village
 * has an Architect. Closing that menu raises OnUpdated with the chosen boost. In the other modes a
 * click shows either the boost's details or a notice that the slot is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using VillageData = Client.Data.FreezerUserData3VillageDef;

public class BoostIcon : MonoBehaviour {
	public enum Mode {
		VIEW,
		EDIT,
		LOCATION_EDIT,
		HEADER,
		INFO
	}

	public InputElement inputElement;
	public GeekSprite background;
	public MeshRenderer itemIcon;
	public tk2dTextMesh levelLabel;
	public GameObject levelInfo;
	public tk2dTextMesh statInfoLabel;

	public Mode mode { get; private set; }
	public int id { get; private set; }
	public BoostDef boostDef;
	public PlaceableDef placeableDef { get; private set; }

	/// <summary>
	/// Raised with this icon just before the boost selection overlay opens.
	/// </summary>
	public event Action<BoostIcon> OnSelected;
	/// <summary>
	/// Raised from OnCloseOverlay with the BoostDef handed back by the selection menu.
	/// </summary>
	public event Action<BoostDef> OnUpdated;

	void OnEnable() {
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable() {
		inputElement.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.UP && input.IsConsideredClick()) {
			if(element == inputElement) {
				VillageData vill = ClientManager.client.userData.village;
				ArchitectDef architectDef = vill.GetArchitect();

				if(mode == Mode.EDIT || mode == Mode.LOCATION_EDIT) {
					// Both edit modes need an Architect in the village. Without one, only an alert
					// is shown and OnSelected does not fire.
					if(architectDef == null) {
						WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams { title = "Boosts", message = "You need to build an Architect in your village first!", but1Text = "OK" });
					} else {
						if (OnSelected != null) OnSelected(this);

						var potentialBoostsList = new List<BoostDef>();
						if(mode == Mode.LOCATION_EDIT) {
							// LOCATION_EDIT offers every boost matching the placeable's info, each
							// at its top level (levels.Count - 1). A boost with 4 levels is
							// offered at level 3.
							var allBoostInfos = CodexBoosts.instance.GetAllBoostsByPlaceableInfo(placeableDef.GetInfo());
							allBoostInfos.ForEach(boostInfo => potentialBoostsList.Add(new BoostDef { boostId = boostInfo.id, level = (boostInfo.levels.Count - 1) }));
						} else if(mode == Mode.EDIT) {
							// EDIT offers only the boosts the Architect has unlocked for this
							// placeable.
							potentialBoostsList = ClientManager.client.userData.village.GetArchitect().GetUnlockedBoostsByPlaceable(placeableDef);

							//preserve the original boosts! (because when we close we save them, so we want to save copies of all the edited data in the subwindow)
							for(int i = 0; i < potentialBoostsList.Count; i++) {
								potentialBoostsList[i] = potentialBoostsList[i].Clone();
							}
						}

						// The menu calls OnCloseOverlay on close, which forwards the result
						// through OnUpdated. placeableDef must be set for both edit modes.
						WindowManager2.GetInstance().OpenWindowOverlay<DefenceSelectBoostMenu>(new DefenceSelectBoostMenuParams {
							customCloseFunc = OnCloseOverlay,
							existingBoost = boostDef,
							potentialBoostsList = potentialBoostsList
						});
					}
				} else if(boostDef == null) {
					// In VIEW, HEADER and INFO, an empty slot explains itself instead of opening
					// details.
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams { title = "Boosts", message = "This is an empty boost slot, you'll be able to apply a Boost to this Defence when it is placed.", but1Text = "OK" });
				} else {
					// INFO opens the boost as a recipe; every other non-edit mode opens the
					// instance.
					BoostDefMenu.Mode gbMode = BoostDefMenu.Mode.INSTANCE;
					if(mode == Mode.INFO)
						gbMode = BoostDefMenu.Mode.RECIPE;
					
					WindowManager2.GetInstance().OpenWindowOverlay<BoostDefMenu>(new BoostDefMenuParams { boostDef = boostDef, mode = gbMode });
				}
			}
		}
	}

	public void Init(int id, BoostDef boostDef, Mode mode) {
		Init(id, boostDef, mode, null);
	}
	
	public void Init(int id, BoostDef boostDef, Mode mode, PlaceableDef placeableDef) {
		Init(id, boostDef, mode, placeableDef, 1);
	}

	public void Init(int id, BoostDef boostDef, Mode mode, PlaceableDef placeableDef, float scale) {
		this.id = id;
		this.boostDef = boostDef;
		this.mode = mode;
		// The scale multiplies the current scale rather than replacing it, so two Init calls with
		// scale 2 leave the background and icon at 4 times size.
		background.config.scale *= scale;
		itemIcon.transform.localScale *= scale;
		this.placeableDef = placeableDef;

		Refresh();
	}

	void OnCloseOverlay(BoostDef boostDef) {
		if(OnUpdated != null) OnUpdated(boostDef);
	}

	public void Refresh() {
		// levelInfo and statInfoLabel are optional; when present, the stat label is always hidden.
		if(levelInfo != null) {
			if(boostDef != null) {
				levelInfo.SetActive(true);
				levelLabel.text = boostDef.displayLevel.ToString();
				levelLabel.Commit();
			} else {
				levelInfo.SetActive(false);
			}
		}

		if(statInfoLabel != null) {
				statInfoLabel.gameObject.SetActive(false);
		}

		// With no boost, id -1 is passed to pick the background.
		string iconBgSprite = Client.Data.Codex.BoostInfo.GetIconBackground(boostDef != null ? boostDef.boostId : -1);
		background.SwapSprite(new GeekSpriteReference ("_IconSpritesManager", iconBgSprite));

		if(boostDef != null) {
			itemIcon.material.mainTexture = Resources.Load(Client.Data.Codex.BoostInfo.GetIconSprite(boostDef != null ? boostDef.boostId : -1)) as Texture2D;
			// If no texture loads for the boost's icon name, the "icon_unknown" texture is used.
			if(itemIcon.material.mainTexture == null)
				itemIcon.material.mainTexture = Resources.Load("icon_unknown") as Texture2D;

			itemIcon.gameObject.SetActive(true);
		} else {
			itemIcon.gameObject.SetActive(false);
		}
	}
}
