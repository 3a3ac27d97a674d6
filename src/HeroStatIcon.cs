/*
 * Draws one hero stat as an icon and a number. Init stores the stat and mode and calls Refresh.
 * Refresh picks a texture under the "stats/" resources folder from the stat type, writes the
 * amount rounded down, and widens the number's background to fit.
 */
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

using UnityEngine;

public class HeroStatIcon : MonoBehaviour
{
	public enum Mode
	{
		VIEW
	}

	public InputElement inputElement;
	public GeekSprite background;
	public MeshRenderer icon;
	public tk2dTextMesh numberLabel;
	public GeekSprite numberBackground;

	private HeroStat heroStat;
	public EnchantmentDef enchantmentDef { get; private set; }
	public Mode mode { get; private set; }
	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.click && input.IsConsideredClick() && element == inputElement)
		{
		}
	}
	public void Init(HeroStat heroStat, Mode mode)
	{
		this.heroStat = heroStat;
		this.mode = mode;
		Refresh();
	}
	public void Refresh()
	{
		string url = string.Empty;
		switch(heroStat.type)
		{
		case HeroStat.Type.HitPoints:
			url = "icon_health";
			break;
        case HeroStat.Type.Attack:
            url = "icon_attackdamage";
			break;

		case HeroStat.Type.Crit:
			url = "icon_crit";
			break;

		case HeroStat.Type.Armour:
			url = "icon_armour";
			break;

		case HeroStat.Type.MagicArmour:
			url = "icon_magicarmour";
			break;

		case HeroStat.Type.FireArmour:
			url = "icon_firearmour";
			break;

		case HeroStat.Type.Luck:
			url = "icon_luck";
			break;
		}
		icon.material.mainTexture = Resources.Load("stats/" + url) as Texture2D;

		numberLabel.text = Mathf.FloorToInt(heroStat.amount).ToString();
		numberLabel.Commit();
		// Width is 10 per character of the unrounded amount's string: 12.7 gives "12.7", four
		// characters, so scaleX is 40 while the label shows 12.
		numberBackground.config.scaleX = heroStat.amount.ToString().Length * 10;
		numberBackground.RegenerateMesh();
	}
}
