/*
 * Shows one party slot. SetTroop fills it with a troop's name, level and icon, dimmed and not
 * activated, and SetUnit then binds a spawned unit, lights the icon and tracks its health on a
 * radial. FadeOut tweens the slot away over 2 seconds; a troop and unit passed to
 * SetNewTroopAndUnit during the fade are queued and applied when it completes. RecallUnit plays a
 * widening pulse and sends a living unit back to its default location.
 */
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

public class GameUnitPartyIcon : MonoBehaviour
{
	public InputElement inputElement;
	public MeshRenderer itemIcon;
	public GeekSprite[] sprites;

	public tk2dTextMesh nameLabel;
	public tk2dTextMesh levelLabel;

	public Renderer healthRadial;

	/// <summary>
	/// The radial starts at π and sweeps up to a full circle as health goes from 0 to 1.
	/// </summary>
	float startAngleRad = Mathf.PI;
	float maxAngle = Mathf.PI * 2f;

	Color radialCol = Color.green;
	Color pulseCol = Color.green;

	float targetRadialPercentage;
	float currentRadialPercentage;

	public GeekSprite pulse;
	float startScale = 52f;
	
	public Character unit { get; private set; }

	public UnitIndDef unitIndDef { get; private set; }

	public bool isActivated { get; private set; }

	public void SetTroop(UnitIndDef unitIndDef)
	{
		this.unitIndDef = unitIndDef;

		nameLabel.text = unitIndDef.name.ToUpper();
		nameLabel.Commit();

		levelLabel.text = unitIndDef.displayLevel.ToString();
		levelLabel.Commit();

		itemIcon.material.mainTexture = Resources.Load(UnitInfo.GetIconSprite(unitIndDef.type)) as Texture2D;

		healthRadial.gameObject.SetActive(false);
		itemIcon.gameObject.SetActive(true);
		
		itemIcon.material.SetFloat("_Alpha", 0.6f);

		isActivated = false;

		pulse.gameObject.SetActive(false);
	}

	public void SetUnit(Character unit)
	{
		this.unit = unit;
		// These handlers are removed in HandleOnHealthLost.
		unit.health.OnHealthUpdated += HandleOnHealthUpdated;
		unit.health.OnHealthLost += HandleOnHealthLost;
		
		Refresh();

		itemIcon.material.SetFloat("_Alpha", 1f);
		
		UpdateHealth();
		// The radial starts at the unit's current health instead of easing towards it.
		currentRadialPercentage = targetRadialPercentage;

		isActivated = true;
	}
	
	bool isFading = false;

	UnitIndDef queuedTroop;
	Character queuedUnit;

	public void SetNewTroopAndUnit(UnitIndDef troop, Character unit)
	{
		// During a fade the new pair is held and applied by OnCompleteFadeOut.
		if (isFading)
		{
			queuedTroop = troop;
			queuedUnit = unit;
		}
		else
		{
			SetTroop(troop);
			SetUnit(unit);
			OnUpdateFadeOut(1f);
		}
	}

	public void RecallUnit()
	{
		pulse.gameObject.SetActive(true);

		if (unit != null && unit.health.isAlive)
		{
			unit.ReturnToDefaultLocation(false);
		
			// The tween runs from -0.2 to 1 over 0.8 s into UpdatePer, so the pulse scale grows
			// from 31.2 to 156 while its alpha falls from 1.2 to 0.
			iTween.ValueTo(gameObject, iTween.Hash("time", 0.8f, "from", -0.2f, "to", 1f, "onupdatetarget", gameObject, "onupdate", "UpdatePer"));
		}
	}

	void UpdatePer(float val)
	{
		pulseCol.a = 1f - val;
		
		pulse.config.scale = startScale + (startScale * val) * 2f;
		pulse.config.color = pulseCol;
		pulse.RegenerateMesh();
	}

	void HandleOnHealthLost(GameObject go, HealthUpdateInfo info)
	{
		unit.health.OnHealthUpdated -= HandleOnHealthUpdated;
		unit.health.OnHealthLost -= HandleOnHealthLost;
		
		// isActivated stays true, so later clicks still reach RecallUnit, which then only shows
		// the pulse because the unit is null.
		unit = null;

		itemIcon.gameObject.SetActive(false);
		
		Refresh();
	}

	void HandleOnHealthUpdated(int health, float percent, HealthUpdateInfo info)
	{
		UpdateHealth();
	}
	
	void UpdateHealth()
	{
		targetRadialPercentage = unit.health.GetAmount() / unit.health.maxAmount;
	}

	void Update()
	{
		if (!isFading)
		{
			// The share of the gap closed each frame depends on frame time: at 60 fps the divisor
			// is about 8.3, closing about 12% of the gap.
			currentRadialPercentage += ((targetRadialPercentage - currentRadialPercentage) / (Time.deltaTime * 500f));

			healthRadial.material.SetFloat("_ClippingAngle", currentRadialPercentage * maxAngle);
			healthRadial.material.SetFloat("_OffsetAngle", startAngleRad);

			healthRadial.material.SetColor("_Color", radialCol);
		}
	}

	internal void FadeOut()
	{
		if (!isFading)
		{
			isFading = true;

			healthRadial.gameObject.SetActive(false);

			iTween.ValueTo(gameObject, iTween.Hash("time", 2f, "from", 1f, "to", 0f, "onupdate", "OnUpdateFadeOut", 
			                                       "oncomplete", "OnCompleteFadeOut", "easetype", iTween.EaseType.easeOutSine));
		}
	}

	void OnUpdateFadeOut(float val)
	{
		foreach (GeekSprite sprite in sprites)
		{
			sprite.config.alpha = val;
			sprite.RegenerateMesh();
		}

		itemIcon.material.SetFloat("_Alpha", val);
		
		List<tk2dTextMesh> labels = new List<tk2dTextMesh> { nameLabel, levelLabel };

		// Fade labels out faster.
		foreach (tk2dTextMesh label in labels)
		{
			Color c = label.color;

			// Labels fade ahead of the sprites: at val 0.5 their alpha is 0.25, and they reach 0
			// at val 1/3.
			c.a = val - ((1f - val) / 2f);

			label.color = c;

			label.Commit();
		}
	}

	void OnCompleteFadeOut()
	{
		isFading = false;

		// Only a queued troop triggers the swap.
		if (queuedTroop != null)
		{
			OnUpdateFadeOut(1f);

			SetTroop(queuedTroop);
			SetUnit(queuedUnit);
			
			queuedTroop = null;
			queuedUnit = null;
		}
	}

	public void Refresh()
	{
		if (unit != null)
		{
			healthRadial.gameObject.SetActive(true);

			itemIcon.gameObject.SetActive(true);
		}
		else
		{
			healthRadial.gameObject.SetActive(false);

			itemIcon.gameObject.SetActive(false);
		}
	}
}
