/*
 * A category button for the defence build menu. Awake sets it up once: Misc and Decorations are
 * shown as locked with input turned off, and every other category shows its name and, when the
 * level sets a limit, how many are placed against that limit. A trigger raises OnSelectCategory
 * with the category, and AnimateOut slides the button off to the left.
 */
using UnityEngine;
using System;
using Client.Data.Codex;
using Client.Data;

public class DefenceBuildingCategoryButton : MonoBehaviour {
	public InputElement inputElement;
	public tk2dTextMesh label;
	public tk2dTextMesh countLabel;
	public PlaceableInfo.Category category;

	public event Action<PlaceableInfo.Category> OnSelectCategory;
	
	private void Awake() {
		if(category == PlaceableInfo.Category.Misc || category == PlaceableInfo.Category.Decorations) {
			label.color = Color.gray;
			label.text = "LOCKED";
			inputElement.enabled = false;
			countLabel.text = string.Empty;
		}
		else {
			// A limit of -1 means there is no level info or no limit, and the count label stays
			// empty.
			int limit = -1;
			if(GameSceneSettings.defence.GetLevelInfo() != null) {
				limit = GameSceneSettings.defence.GetLevelInfo().GetCategoryLimit(category);
			}

			if(limit > -1) {
				int count = GameSceneManager.instance.GetPlaceableCountByCategory(category);
				countLabel.text = count + "/" + limit;
				// A full category turns red, so a count of 3 with a limit of 3 shows "3/3" in red.
				if(count >= limit) {
					countLabel.color = Color.red;
				}
			}
			else {
				countLabel.text = string.Empty;
			}
			
			label.text = PlaceableInfo.GetCategoryText(category).ToUpper();
		}

		label.Commit();
		countLabel.Commit();
	}

	private void OnEnable() {
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable() {
		inputElement.inputAction -= HandleinputAction;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		// Input is dropped whenever the hint arrow reports this element as active.
		if(GlobalAssetManager.GetInstance().hintArrow.IsActive(element)) {
			return;
		}

		if(action == InputElement.InputAction.TRIGGERED) {
			if(OnSelectCategory != null) {
				OnSelectCategory(category);
			}
		}		
	}

	public void AnimateOut(float delay) {
		Vector3 outPos = this.transform.localPosition;
		// The button moves 400 local units left over 0.5 seconds, starting after the given delay.
		outPos.x -= 400f;

		iTween.MoveTo(gameObject, iTween.Hash(
			"time", 0.5f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInQuad,
			"position", outPos,
			"islocal", true	
		));
	}


}
