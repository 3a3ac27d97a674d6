/*
 * Shows one enchantment with its level, gold, time and item costs, and lets the player step its
 * level down and back up. Init stores the definition, sets the title and icon once, records the
 * current level as a ceiling, then calls Refresh. Refresh redraws everything that depends on the
 * current level. The icon opens an EnchantmentDefMenu overlay on release, and the two step buttons
 * call Downgrade or Upgrade on the shared definition before refreshing.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;

public class EnchantmentIconFull : MonoBehaviour
{
	public EnchantmentDef enchantmentDef {get; private set;}
	
	public InputElement inputElement;
	public GeekSprite background;
	public MeshRenderer itemIcon;
	public List<ItemCostIcon> costIcons;
	public tk2dTextMesh titleLabel;
	
	public tk2dTextMesh levelTitleLabel;
	public tk2dTextMesh levelLabel;
	public GeekSprite levelBackground;
	public UICurrencyText goldCost;
	public UITimeText timeCost;
	
	public ItemSlotsHorizontal itemSlots;
	
	public InputElement iconInputElement;
	public InputElement downgradeButton;
	public InputElement upgradeButton;
	
	/// <summary>
	/// The level the definition held when Init ran, which the upgrade button may not go past.
	/// Example: Init at level 3, then downgrade to 2, shows the upgrade button; upgrading back to 3
	/// hides it again.
	/// </summary>
	private int maxEnchantmentLevel;
	
	private void OnEnable()
	{
		iconInputElement.inputAction += HandleinputAction;
		downgradeButton.inputAction += HandleinputAction;
		upgradeButton.inputAction += HandleinputAction;
	}
	
	private void OnDisable()
	{
		iconInputElement.inputAction -= HandleinputAction;
		downgradeButton.inputAction -= HandleinputAction;
		upgradeButton.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Only RELEASE does anything. One handler serves all three elements and tells them apart by
	/// reference.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		switch (action)
		{
		case InputElement.InputAction.RELEASE:
			if (element == iconInputElement)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<EnchantmentDefMenu>(new EnchantmentDefMenuParams{
					enchantmentDef = enchantmentDef
				});
			}
			else if (element == downgradeButton)
			{
				enchantmentDef.Downgrade();
				Refresh();
			}
			else if (element == upgradeButton)
			{
				enchantmentDef.Upgrade();
				Refresh();
			}
			break;
		}
	}
	
	public void Init(EnchantmentDef enchantmentDef)
	{
		this.enchantmentDef = enchantmentDef;
		
		EnchantmentInfo info = enchantmentDef.GetInfo();
		
		if (enchantmentDef != null)
		{
			titleLabel.text = info.name.ToUpper();
			titleLabel.Commit();
			itemIcon.material.mainTexture = Resources.Load(EnchantmentInfo.GetIconSprite(enchantmentDef.enchantmentId)) as Texture2D;

			if (itemIcon.material.mainTexture == null) {
				itemIcon.material.mainTexture = Resources.Load(string.Format("icon_unknown")) as Texture2D;
			}
			maxEnchantmentLevel = enchantmentDef.level;
		}
		Refresh();
	}
	
	private void Refresh()
	{
		levelTitleLabel.text = "L"+enchantmentDef.displayLevel;
		levelTitleLabel.Commit();
		
		EnchantmentLevel currLevelInfo = enchantmentDef.GetLevelInfo();
		// Find returns null when this level lists no gold cost, and the gold display is then
		// hidden instead of showing zero.
		Cost goldCostData = currLevelInfo.enchantCosts.Find(obj => obj.type == Cost.Type.Gold);
		if (goldCostData != null) {
			goldCost.gameObject.SetActive(true);
			goldCost.UpdateValue(goldCostData.amount);
		} else {
			goldCost.gameObject.SetActive(false);
		}

		levelLabel.text = enchantmentDef.displayLevel.ToString();
		levelLabel.Commit();

		timeCost.UpdateValue(currLevelInfo.enchantTime.FormatTimeLeftShort());
		
		// Each item cost becomes an ItemDef, with targetId used as the item and the amount copied,
		// so the slot row can show the required items.
		List<Cost> itemCostList = currLevelInfo.enchantCosts.FindAll(obj => obj.type == Cost.Type.Item);
		List<ItemDef> itemList = new List<ItemDef>();
		itemCostList.ForEach(obj => itemList.Add(new ItemDef{itemId = obj.targetId, amount = obj.amount}));
		itemSlots.Init(itemList, ItemDefMenu.Mode.INFO);
		
		downgradeButton.gameObject.SetActive(enchantmentDef.level > 0);
		upgradeButton.gameObject.SetActive(enchantmentDef.level < maxEnchantmentLevel);
	}
	
}
