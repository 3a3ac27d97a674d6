/*
 * Lays out a row of stat icons for a hero, centred on this object. DrawItems keeps only stats
 * greater than zero, in the order hit points, armour, magic armour, attack and crit. It then
 * destroys the icons from the previous draw and creates one icon per stat at 16-unit steps.
 */
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroStatSlotsHorizontal : MonoBehaviour
{
	public GameObject itemPrefab;

	private List<HeroStat> statList = new List<HeroStat>();
	private List<HeroStatIcon> displayItemList = new List<HeroStatIcon>();
	private float gapX = 16f;
	private Hero3 hero;
	private HeroStatIcon.Mode iconMode;
	public void Init(Hero3 hero, HeroStatIcon.Mode iconMode)
	{
		this.hero = hero;
		this.statList = statList;
		this.iconMode = iconMode;
		DrawItems();
	}
	public void DrawItems()
	{
		List<HeroStat> statList = new List<HeroStat>();

		float hitPoints = hero.health.maxAmount;
		if(hitPoints > 0)
		{
			statList.Add(new HeroStat { amount = hitPoints } );
		}

		float armour = hero.armour;
		if(armour > 0)
		{
			statList.Add(new HeroStat { type = HeroStat.Type.Armour, amount = armour } );
		}

		float magicArmour = hero.magicArmour;
		if(magicArmour > 0)
		{
			statList.Add(new HeroStat { type = HeroStat.Type.MagicArmour, amount = magicArmour } );
		}

		float attack = hero.sword.GetDamage();
		if(attack > 0)
		{
			statList.Add(new HeroStat { type = HeroStat.Type.Attack, amount = attack } );
		}

		float crit = hero.critChance;
		if(crit > 0)
		{
			statList.Add(new HeroStat { type = HeroStat.Type.Crit, amount = crit } );
		}

		displayItemList.ForEach(obj=>{
			Destroy(obj.gameObject);} );
		displayItemList.Clear();

        Vector3 curPos = Vector3.zero;
		statList.ForEach(heroStat=>{
			GameObject item = (GameObject.Instantiate(itemPrefab) as GameObject);
			item.transform.parent = this.transform;
			item.transform.localPosition = curPos;
			item.transform.localScale = Vector3.one;

			HeroStatIcon heroStatItem = item.GetComponent<HeroStatIcon>();
			heroStatItem.Init(heroStat, iconMode);

			// Children take this object's layer so the icons render with the same camera as this
			// row.
			foreach(Transform child in item.GetComponentsInChildren<Transform>(true))
				child.gameObject.layer = this.transform.gameObject.layer;

			curPos.x += gapX;

			displayItemList.Add(heroStatItem);
		});
		// Shifts the row left by half the distance between the first and last icon. Three stats
		// sit at 0, 16 and 32, curPos.x ends at 48, and the row moves to -16, so the middle icon
		// lands on the parent's origin.
		Vector3 newPos = Vector3.zero;
		newPos.x = -(curPos.x - gapX) / 2;
		this.transform.localPosition = newPos;
	}
}
