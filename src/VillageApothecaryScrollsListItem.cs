/*
 * One row in the apothecary's scroll list: it shows a recipe's name, gold cost, craft time,
 * ingredients, requirement text and how many the player already owns, and reacts to its create
 * button. Init stores the item info, sets up the icon and fixes the info label's x position, then
 * calls Refresh. Refresh rebuilds every label, visibility and background colour from the current
 * user data, so it can be called again whenever that data changes. A click on the create button
 * runs CreateItem, which checks requirements, then gold, then item ingredients, in that order.
 * Only when all three pass does it ask the apothecary to craft; each failed check opens an overlay
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;
using Client;

public class VillageApothecaryScrollsListItem : MonoBehaviour
{
	public GeekSprite							bgLeft;												// our nice background
	public GeekSprite							bgMid;												// our nice background
	public GeekSprite							bgRight;											// our nice background
	
	
	public InventoryItemIcon					itemIcon;											// our nice icon
	
	
	public CraftButton							createButton;										// the create button
	public tk2dTextMesh							createButtonLabel;															// the button label
	
	public Client.Data.Codex.ItemInfo			itemInfo;											// our nice item info

	public tk2dTextMesh							titleLabel;																// the title label	
	public tk2dTextMesh							costLabel;																// the amount of gold label
	public UITimeText							timeLabel;															// the amount of time to create
	public tk2dTextMesh							reqLabel1;
	public tk2dTextMesh							reqLabel2;
	public tk2dTextMesh							infoLabel;
	
	public GameObject							amountInfo;
	public tk2dTextMesh							amountLabel;
	
	public IconSlotsGrid						ingredientIcons;
	public tk2dTextMesh							ingredientsLabel;
	
	/// <summary>
	/// The handler is added here and removed in OnDisable, so a disabled row ignores presses and
	/// re-enabling does not attach it twice.
	/// </summary>
	private void OnEnable()
	{
		createButton.inputElement.inputAction += HandleinputAction;
	}
	
	private void OnDisable()
	{
		createButton.inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput by)
	{
		// Reacts only to a full press-and-release that counts as a click, and only when it comes
		// from this row's own create button.
		if (action == InputElement.InputAction.DOWN_AND_UP && by.IsConsideredClick() && element == createButton.inputElement)
		{
			CreateItem();
		}
	}	
	
	private void CreateItem ()
	{
		// Requirements are checked before any cost; when they fail, the else branch shows only the
		// text of the first requirement.
		if (Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements))  
		{
			// Reads the amount of the first cost whose type is Gold.
			int goldNeeded = itemInfo.costs.Find(obj => obj.type == Cost.Type.Gold).amount;
			
			if (ClientManager.client.userData.resources.gold.CanSpend(goldNeeded))
			{
				// Item-typed costs are the ingredients; gold was already checked above, so only
				// these are passed to Cost.HasCosts.
				List<Cost> itemCosts = itemInfo.costs.FindAll(obj => obj.type == Cost.Type.Item);
				
				if (!Cost.HasCosts(ClientManager.client.userData, itemCosts))
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{
						title = "OOPS!",
						message = "You don't have all the ingredients needed to create a " + itemInfo.name + "!",
						but1Text = "OK",
						but1Colour = Color.white
					});

					return;
				}
				
				ClientManager.client.userData.village.GetApothecary().CreateItem(itemInfo);
			}
			else
			{
				// goldNeeded is the shortfall, e.g. a cost of 500 with 320 held gives 180.
				// confirmFunc points back at CreateItem, so confirming re-runs the whole chain of
				// checks.
				WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
				{
					goldNeeded = goldNeeded - ClientManager.client.userData.resources.gold.GetAmount(),
					goldMessage = "create a " + itemInfo.name,
					confirmFunc = CreateItem
				});
			}
		}
		else
		{	
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
			{
				title = "NOT YET",
				message = "You need a " + itemInfo.craftRequirements[0].GetText() + " to craft a " + itemInfo.name,
				but1Text = "OK",
				but1Colour = Color.white
			});

			return;			
		}
		
	}

	public void Init(Client.Data.Codex.ItemInfo itemInfo)
	{
		this.itemInfo = itemInfo;
		
		// The icon is built from a fresh ItemDef that carries only the item id.
		itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, new ItemDef(){itemId = itemInfo.id}, ItemDefMenu.Mode.INFO);
		
		// squeeze down the info label to fit the longest title
		float infoLabelMaxX = 11.8f;
		// Only x is replaced with the fixed 11.8; the label keeps its y and z.
		Vector3 originalPos = infoLabel.transform.localPosition;
		originalPos.x = infoLabelMaxX;
		infoLabel.transform.localPosition = originalPos;

		Refresh();
	}

	public void Refresh ()
	{
		// The title is committed before its mesh bounds are read, because the bounds come from the
		// mesh that Commit builds.
		titleLabel.text = itemInfo.name.ToUpper();
		titleLabel.Commit();

		// squeeze down the title label if it's too big
		Bounds titleLabelTextBounds = titleLabel.GetComponent<MeshFilter>().sharedMesh.bounds;
			
		Vector3 titleLabelMaxs = titleLabelTextBounds.max;
		// When the text extends past 50, spacing turns negative in proportion to the overflow: a
		// max x of 61 gives -(61-49)/400 = -0.03, then the label is committed again.
		if (titleLabelMaxs.x > 50)	//50px is max
		{
			titleLabel.Spacing = -(titleLabelMaxs.x-49)/400f;
			titleLabel.Commit();			
		}
		
		infoLabel.Commit();
						
		int gold = itemInfo.costs.Find(obj => obj.type == Cost.Type.Gold).amount;
		costLabel.text = gold.ToString();
		// The cost is drawn grey when the player cannot spend that much gold, white otherwise.
		costLabel.color = (ClientManager.client.userData.resources.gold.CanSpend(gold) ? Color.white : Color.gray);
		costLabel.Commit();
		
		List<Cost> ingredients = itemInfo.costs.FindAll(obj => obj.type == Cost.Type.Item);
		// The ingredients heading is shown only when the recipe has at least one item cost.
		if (ingredients.Count > 0)
		{
			ingredientsLabel.gameObject.SetActive(true);
			
			List<ItemDef> ingredientItems = new List<ItemDef>();
			
			foreach (Cost ingredient in ingredients)
			{
				// Each item cost becomes an ItemDef with the cost's targetId as the item and its
				// amount as the count.
				ingredientItems.Add(new ItemDef() {itemId = ingredient.targetId, amount = ingredient.amount});
			}
			
			ingredientIcons.Init(ingredientItems, ItemDefMenu.Mode.INFO, null, true, 0.5f);
		}
		else
		{
			ingredientsLabel.gameObject.SetActive(false);
		}
		
		// The recipe's base time is passed through the apothecary's GetProcessTime before it is
		// formatted.
		timeLabel.UpdateValue(ClientManager.client.userData.village.GetApothecary().GetProcessTime(itemInfo.time).FormatTimeLeftShort());
		
		// The same requirement check that CreateItem uses decides the button state and the locked
		// look below.
		bool isUnlocked = Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements);
		createButton.Refresh(isUnlocked);
		
		// Both requirement labels start hidden and are shown again only in the locked branch.
		reqLabel1.gameObject.SetActive(false);
		reqLabel2.gameObject.SetActive(false);
		// A row counts as locked only if it has requirements and they are not met; a recipe with
		// none always gets the unlocked look.
		if (itemInfo.craftRequirements.Count > 0 && !isUnlocked)
		{
			titleLabel.color = GameColours.UI_ITEM_TITLE_LOCKED;

			List<Requirement> requirements = itemInfo.craftRequirements;
							
			// Only the first requirement is displayed, split across the two labels.
			reqLabel1.text = requirements[0].GetText1().ToUpper();
			reqLabel1.Commit();
			reqLabel1.gameObject.SetActive(true);
				
			reqLabel2.text = requirements[0].GetText2().ToUpper();
			reqLabel2.Commit();
			reqLabel2.gameObject.SetActive(true);
			
			costLabel.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
			createButtonLabel.gameObject.SetActive(false);

			// Background colours go into each sprite's config and only appear after RegenerateMesh
			// below.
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
		
		// Committed again so the title colour picked in the branch above is applied.
		titleLabel.Commit();
		
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
		
		// amount
		int amountHave = ClientManager.client.userData.inventory.GetAmountOfItem(itemInfo.id);
		// The owned-amount badge appears only when the inventory holds at least one of this item.
		if (amountHave > 0)
		{
			amountInfo.SetActive(true);
			amountLabel.text = amountHave.ToString();
			amountLabel.Commit();
		}
		else
		{
			amountInfo.SetActive(false);
		}		
	}
}
