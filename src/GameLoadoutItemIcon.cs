/*
 * A loadout slot icon that shows an item and, once the item is used, can show a cooldown radial
 * until the slot empties. Init fills the slot and marks it active. Use marks it inactive and
 * empties it either at once or after a timed countdown. Refresh shows or hides the icon and radial
 * to match whether an item is held.
 */
using UnityEngine;
using System.Collections;
using Client.Data;
using Client.Data.Codex;

public class GameLoadoutItemIcon : MonoBehaviour
{
	public InputElement inputElement;
	public MeshRenderer itemIcon;
	public Renderer radial;
	
	public ItemDef item {
		get;
		private set;
	}
	
	public bool isActive {
		get;
		private set;
	}

	private float targetRadialPercentage = 0f;
	private float currentRadialPercentage = 0f;
	
	private bool isRadialActive = false;
	
	private float startAngleRad = Mathf.PI;
	private float maxAngle = 2 * Mathf.PI;
	private Color radialCol = Color.white;
	
	public void Init(ItemDef item) {
		this.item = item;
		
		radial.gameObject.SetActive(false);
		
		isActive = true;
		
		Refresh();
	}
	
	public void Use(float timer) {
		isActive = false;
		
		// A negative timer empties the slot right away with no radial.
		if (timer < 0)
			FinishUse();
		else
			StartCoroutine(UseCo(timer));
	}
	
	public void FinishUse() {
		item = null;
		Refresh();
	}
	
	private IEnumerator UseCo(float timer) {
		
		targetRadialPercentage = 1f;
		
		float endTime = Time.time + timer;
		
		radial.gameObject.SetActive(true);
		isRadialActive = true;
		while (Time.time < endTime) {
			// Falls from 1 to 0 over the timer, so 1 s into a 4 s use it is 0.75.
			targetRadialPercentage = (endTime - Time.time) / timer;
			yield return null;
		}
		
		FinishUse();
	}
	
	public void Refresh() {
		if (item != null) {
			itemIcon.gameObject.SetActive(true);
			itemIcon.material.mainTexture = Resources.Load(ItemInfo.GetIconSprite(item)) as Texture2D;
			// A missing icon resource falls back to the "icon_unknown" texture.
			if (itemIcon.material.mainTexture == null)
				itemIcon.material.mainTexture = Resources.Load("icon_unknown") as Texture2D;
		}
		else {
			itemIcon.gameObject.SetActive(false);
			radial.gameObject.SetActive(false);
			isRadialActive = false;
		}
	}
	
	private void Update() {
		if (!isRadialActive)
			return;
		
		// Moves the shown value toward the target by the gap divided by deltaTime × 500. At a
		// deltaTime of 0.02 that covers a tenth of the gap each frame.
		currentRadialPercentage += (targetRadialPercentage - currentRadialPercentage) / (Time.deltaTime * 500);
		
		radial.material.SetFloat("_ClippingAngle", (currentRadialPercentage * maxAngle));
		radial.material.SetFloat("_OffsetAngle", startAngleRad);
		radial.material.SetColor("_Color", radialCol);
	}
}
