/*
 * Lays out a horizontal row of enchantment icons for an item, one per slot, and rebuilds the whole
 * row on each Init. DrawItems destroys the previous container and creates totalSlots prefab
 * instances. It fills the first slots from the list and gives the rest a null enchantment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;

public class EnchantmentSlotsHorizontal : MonoBehaviour 
{
	public enum Alignment
	{
		LEFT,
		CENTER
	}

	public GameObject itemPrefab;

	private List<EnchantmentDef> enchantmentList = new List<EnchantmentDef>();
	private List<EnchantmentIcon> displayEnchantmentList = new List<EnchantmentIcon>();
	private EnchantmentIcon.Mode mode;
	private int totalSlots;
	private ItemDef itemDef;
	private GameObject container;
	private float scale = 1f;
	public Alignment alignment = Alignment.CENTER;

	public void Init (ItemDef itemDef, List<EnchantmentDef> enchantmentList, int totalSlots, EnchantmentIcon.Mode mode)
	{
		Init(itemDef, enchantmentList, totalSlots, mode, 1f);
	}

	public void Init (ItemDef itemDef, List<EnchantmentDef> enchantmentList, int totalSlots, EnchantmentIcon.Mode mode, float scale)
	{
		this.itemDef = itemDef;
		this.enchantmentList = enchantmentList;
		this.totalSlots = totalSlots;
		this.mode = mode;
		this.scale = scale;

		DrawItems();
	}

	public void DrawItems()
	{
		// Clear container items
		if (container != null) {
			Destroy(container);
		}

		// Recreate
		container = new GameObject("Container");
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		container.transform.localScale = Vector3.one;
		
		Vector3 itemPos = Vector3.zero;
		// Slots are 15 units apart at scale 1, multiplied by scale.
		float xSpacing = 30f * 0.5f * scale;

		for(int i = 0; i < totalSlots; ++i)
		{
			GameObject newGO = Instantiate(itemPrefab) as GameObject;
			newGO.transform.parent = container.transform;
			newGO.transform.localPosition = itemPos;
			newGO.transform.localScale = Vector3.one;
			var itemIcon = newGO.GetComponent<EnchantmentIcon>();
			if (i < enchantmentList.Count)
			{
				itemIcon.Init(enchantmentList[i], mode, itemDef, scale);
			}
			else
			{
				itemIcon.Init(null, mode, itemDef, scale);	
			}
			itemPos.x = itemPos.x + xSpacing;
			displayEnchantmentList.Add(itemIcon);
		}
		
		if (alignment == Alignment.CENTER) {
			var containerPos = Vector3.zero;
			// itemPos.x has moved one spacing past the last slot, so subtracting that spacing
			// gives the row width, and half of it centres the row. Example: 3 slots at scale 1 end
			// at x 45, giving width 30 and offset -15, so the icons sit at -15, 0 and 15.
			containerPos.x = -(itemPos.x - xSpacing) / 2f;
			container.transform.localPosition = containerPos;
		}
	}
}
