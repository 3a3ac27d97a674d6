/*
 * Shows one recipe row in the apothecary crafting list and starts crafting from it. Init stores
 * the ItemInfo, sets the icon and calls Refresh, so Init must run before Refresh or a click,
 * because both read itemInfo. Refresh reads the client's user data to fill in the name, stats,
 * gold cost, ingredients, craft time, locked or unlocked look, and owned count. A click on the
 * create button runs CreateItem, which checks requirements, then gold, then ingredients. It opens
 * an overlay for the first check that fails, or asks the apothecary to create the item.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageApothecaryCreateListItem : MonoBehaviour
{
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	public InventoryItemIcon itemIcon;
	public CraftButton createButton;
	public tk2dTextMesh createButtonLabel;
	public ItemInfo itemInfo;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh costLabel;
	public UITimeText timeLabel;
	public tk2dTextMesh reqLabel1;
	public tk2dTextMesh reqLabel2;
	public tk2dTextMesh infoLabel;
	public GameObject amountInfo;
	public tk2dTextMesh amountLabel;
	public IconSlotsGrid ingredientIcons;
	public tk2dTextMesh ingredientsLabel;
	
	/// <summary>
	/// The handler is attached while the row is enabled and removed in OnDisable, so a disabled row
	/// does not react to the create button.
	/// </summary>
	private void OnEnable()
	{
		createButton.inputElement.inputAction += HandleinputAction;			
	}

	private void OnDisable()
	{
		createButton.inputElement.inputAction -= HandleinputAction;			
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Acts only on a CLICK action that the input also reports as a click, and only when it
		// comes from the create button's own element.
		if (action == InputElement.InputAction.CLICK && input.IsConsideredClick())
		{
			if(element == createButton.inputElement)
			{
				CreateItem();
			}
		}
	}

	/// <summary>
	/// Checks run in a fixed order: craft requirements, then gold, then item ingredients. Only when
	/// all three pass is the apothecary asked to create the item.
	/// </summary>
	void CreateItem()
	{
		if(Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements))
		{
			// The gold amount is taken from the first cost of type Gold in the item's cost list.
			int goldCost = (itemInfo.costs.Find(delegate(Cost obj) {
				return obj.type == Cost.Type.Gold;
			})).amount;
			
			if(ClientManager.client.userData.resources.gold.CanSpend(goldCost))
			{
				List<Cost> itemCosts = itemInfo.costs.FindAll(delegate(Cost obj) {
					return obj.type == Cost.Type.Item;
				});
				
				// Ingredient costs are checked as a group; failing any one of them shows the same
				// alert.
				if(!Cost.HasCosts(ClientManager.client.userData, itemCosts))
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){ 
						title = "OOPS!",
						message = "You don't have all the ingredients needed to create a " + itemInfo.name + "!",
						but1Text = "OK",
						but1Colour = Color.white
					});
				}
				else
				{
					ClientManager.client.userData.village.GetApothecary().CreateItem(itemInfo);
				}
			}
			else
			{
				// goldNeeded is the shortfall. For example, a cost of 500 with 320 held gives 180.
				// CreateItem is passed as confirmFunc, so confirming re-runs the whole check
				// chain.
				WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams(){goldNeeded = goldCost - ClientManager.client.userData.resources.gold.GetAmount(), goldMessage = "create a " + itemInfo.name, confirmFunc = CreateItem});
			}
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){ 
				title = "NOT YET",
				message = "You need a " + itemInfo.craftRequirements[0].GetText() + " to craft a " + itemInfo.name,
				but1Text = "OK",
				but1Colour = Color.white
			});
		}
	}
	
	public void Init(ItemInfo itemInfo)
	{
		this.itemInfo = itemInfo;
		itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, new ItemDef (){ itemId = itemInfo.id}, ItemDefMenu.Mode.INFO);

		// Pins the info label's local x to 11.8 and keeps its y and z, before the first Refresh
		// fills the row.
		float x = 11.8f;
		Vector3 pos = infoLabel.transform.localPosition;
		pos.x = x;
		infoLabel.transform.localPosition = pos;
		
		Refresh();
	}
	
	public void Refresh()
	{
		titleLabel.text = itemInfo.name.ToUpper();
		titleLabel.Commit();

		Bounds bounds = titleLabel.GetComponent<MeshFilter>().sharedMesh.bounds;
		Vector3 size = bounds.max;

		// Long titles are squeezed by negative letter spacing. If the mesh bounds' max x is 69,
		// spacing becomes -(69-49)/400 = -0.05, and the label is committed again to rebuild its
		// mesh.
		if(size.x > 50)
		{
			titleLabel.Spacing = -(size.x - 49)/(400);
			titleLabel.Commit();
		}
		
		if(itemInfo.type == ItemInfo.Type.Weapon)
		{
			SwordInfo swordInfo = itemInfo as SwordInfo;
			// A weapon that is not a SwordInfo gets an empty info label.
			infoLabel.text = swordInfo != null ? swordInfo.damage + " DAMAGE" : string.Empty;
		}
		else if(itemInfo.type == ItemInfo.Type.Armour)
		{			
			infoLabel.text = string.Empty;
			(itemInfo as ArmourItemInfo).bonuses.ForEach(delegate(Bonus obj) {
				infoLabel.text = obj.GetText();
			});
		}
		
		infoLabel.Commit();
		
		int goldCost = (itemInfo.costs.Find(delegate(Cost obj) {
			return obj.type == Cost.Type.Gold;
		})).amount;
		
		costLabel.text = goldCost.ToString();
		// The cost turns gray when the player cannot currently spend that much gold.
		costLabel.color = ClientManager.client.userData.resources.gold.CanSpend(goldCost) ? Color.white : Color.gray;
		costLabel.Commit();
		
		List<Cost> itemCosts = itemInfo.costs.FindAll(delegate(Cost obj) {
			return obj.type == Cost.Type.Item;
		});
		
		// Ingredient icons are built only when item costs exist. Otherwise only the ingredients
		// label is hidden and the icon grid is not re-initialised here.
		if(itemCosts.Count > 0)
		{
			ingredientsLabel.gameObject.SetActive(true);
			List<ItemDef> items = new List<ItemDef>();
			foreach(Cost cost in itemCosts)
			{
				// Each item cost becomes an ItemDef carrying the ingredient's id and required
				// amount, so the grid can show quantities.
				items.Add(new ItemDef(){ itemId = cost.targetId, amount = cost.amount});
			}
			ingredientIcons.Init(items, ItemDefMenu.Mode.INFO, null, true, 0.5f);
		}
		else
		{
			ingredientsLabel.gameObject.SetActive(false);
		}
				
		// The displayed time is the item's base time after the apothecary's own GetProcessTime
		// adjustment.
		timeLabel.UpdateValue(ClientManager.client.userData.village.GetApothecary().GetProcessTime(itemInfo.time).FormatTimeLeftShort());
		
		bool canCraft = Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements);
		createButton.Refresh(canCraft);
		
		// Both requirement labels are hidden first and are shown again only in the locked branch
		// below, so a row that becomes unlocked loses them.
		reqLabel1.gameObject.SetActive(false);
		reqLabel2.gameObject.SetActive(false);
		
		// A row counts as locked only when it has requirements and they are unmet. A recipe with
		// no requirements always takes the unlocked branch.
		if(itemInfo.craftRequirements.Count > 0 && !canCraft)
		{
			titleLabel.color = GameColours.UI_ITEM_TITLE_LOCKED;
			reqLabel1.text = itemInfo.craftRequirements[0].GetText1().ToUpper();
			reqLabel1.Commit();
			reqLabel1.gameObject.SetActive(true);
			reqLabel2.text = itemInfo.craftRequirements[0].GetText2().ToUpper();
			reqLabel2.Commit();
			reqLabel2.gameObject.SetActive(true);
			costLabel.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
			createButtonLabel.gameObject.SetActive(false);
			bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
			bgMid.config.color = GameColours.UI_ITEM_LOCKED;
			bgRight.config.color = GameColours.UI_ITEM_LOCKED;
		}
		else
		{
			titleLabel.color = GameColours.UI_ITEM_TITLE_UNLOCKED;
			costLabel.gameObject.SetActive(true);
			timeLabel.gameObject.SetActive(true);
			createButtonLabel.gameObject.SetActive(true);
			bgLeft.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgMid.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgRight.config.color = GameColours.UI_ITEM_UNLOCKED;
		}
		
		// The title is committed again here so its colour change shows. RegenerateMesh applies the
		// new config colours to the three background pieces.
		titleLabel.Commit();
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
		
		int amount = ClientManager.client.userData.inventory.GetAmountOfItem(itemInfo.id);
		
		// The owned-count badge appears only when the inventory holds at least one of this item.
		if(amount > 0)
		{
			amountInfo.SetActive(true);
			amountLabel.text = amount.ToString();
			amountLabel.Commit();
		}
		else
		{
			amountInfo.SetActive(false);
		}
	}
}
