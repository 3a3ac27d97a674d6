/*
 * Shows the boost slots of a placed defence when its current level has at least one, and otherwise
 * hides the slot group. After init, every child of the slots, inactive ones included, is moved to
 * this panel's layer.
 */
using UnityEngine;
using Client.Data.Codex;

public class DefenceInfoBoostsPanel : MonoBehaviour 
{
	public BoostIconSlots boostIconSlots;
	
	private PlaceableDef placeableDef;
	
	public void Refresh(PlaceableDef placeableDef)
	{
		this.placeableDef = placeableDef;
		
		PlaceableLevel placeableLevel = placeableDef.GetLevel();
		int boostSlots = placeableLevel.GetBoostSlots();
		if(boostSlots > 0)
		{
			boostIconSlots.Init(placeableDef, placeableDef.boosts, boostSlots, GameSceneManager.instance.IsLocationEditor() ? BoostIcon.Mode.LOCATION_EDIT : BoostIcon.Mode.EDIT);
			foreach(Transform child in boostIconSlots.gameObject.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = gameObject.layer;
			}
		}
		else
		{
			boostIconSlots.gameObject.SetActive(false);
		}
	}
}
