/*
 * Renders one craftable item row in the armoury and handles its craft button. Init stores the
 * ItemInfo, sets the icon and calls Refresh. Refresh redraws the title, gold cost, craft time,
 * lock state, enchantment slots, a damage or armour bonus summary and the owned count. Clicking
 * the craft button runs CraftItem, which checks requirements and then gold before asking the
 * armoury to craft. If either check fails, it opens an alert or not-enough-gold overlay instead.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;
using System.Collections.Generic;

public class VillageArmouryCraftListItem : MonoBehaviour
{
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	public InventoryItemIcon itemIcon;
	public CraftButton craftButton;
	public tk2dTextMesh craftButtonLabel;

	/// <summary>
	/// Set by Init; Refresh and CraftItem both read it, so Init must run before either.
	/// </summary>
	public ItemInfo itemInfo;
	
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh costLabel;
	public UITimeText timeLabel;
	
	public tk2dTextMesh reqLabel1;
	public tk2dTextMesh reqLabel2;
	
	public tk2dTextMesh infoLabel;
	public MeshRenderer infoIcon;
	
	public GameObject amountInfo;
	public tk2dTextMesh amountLabel;
	
	public EnchantmentSlotsHorizontal enchantmentSlots;
	
    void OnEnable()
	{
        // Subscribed only while enabled; OnDisable removes the handler, so a disabled row ignores
        // button input.
        craftButton.inputElement.inputAction += HandleinputAction;
	}	
	
    void OnDisable()
	{
        craftButton.inputElement.inputAction -= HandleinputAction;
    }
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Crafting starts only for an action that counts as a click on this row's own craft
		// button.
		if(action == InputElement.InputAction.CLICK && input.IsConsideredClick() && element == craftButton.inputElement)
		{
			CraftItem();		
		}
	}
	
	private void CraftItem()
	{
		if(Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements))
		{
	        // The gold price is the amount of the first cost entry of type Gold.
	        int goldToSpend = itemInfo.costs.Find(obj => obj.type == Cost.Type.Gold).amount;
	
	        if(ClientManager.client.userData.resources.gold.CanSpend(goldToSpend))
	        {
				TrackingManager.Track("ArmouryCraftItem", itemInfo.id);
				
				TrackingManager.TrackGAEvent("Armoury", "Craft Item", itemInfo.id.ToString());
				
				TrackingManager.TrackUnity("ArmouryCraftItem", new Dictionary<string, object>(){{"item", itemInfo.id}});
				
				ClientManager.client.userData.village.GetArmoury().CraftItem(itemInfo);
	        }
	        else
	        {
				// The overlay shows the shortfall: a cost of 150 with 100 gold owned gives
				// goldNeeded 50. Its confirm action is CraftItem itself, so a confirmed retry
				// repeats both checks.
				WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu> (new NotEnoughGoldMenuParams()
				{
					goldNeeded = goldToSpend - ClientManager.client.userData.resources.gold.GetAmount(),
					goldMessage = "craft a " + itemInfo.name,
					confirmFunc = CraftItem,
				});
	        }
		}
		else
		{
			// The message names only the first craft requirement, even when there are several.
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu> (new AlertMenuParams() 
			{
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
		
		itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, new Client.Data.ItemDef(){itemId = itemInfo.id}, ItemDefMenu.Mode.INFO);
		
		Refresh();
	}
	
	public void Refresh()
	{
		titleLabel.text = itemInfo.name.ToUpper();
		
		// Committed before measuring, so the mesh bounds reflect the new text.
		titleLabel.Commit();
		
		MeshFilter titleMeshFilter = titleLabel.GetComponent<MeshFilter>();
		Bounds titleBounds = titleMeshFilter.sharedMesh.bounds;
		
		// Titles wider than 50 units get negative spacing: a width of 57 gives -(57 - 49) / 400 =
		// -0.02. The label is then committed again.
		if(titleBounds.max.x > 50)
        {
            titleLabel.Spacing = -(titleBounds.max.x - 49) / 400;
            titleLabel.Commit();
        }
		
		int goldCost = itemInfo.costs.Find(obj => obj.type == Cost.Type.Gold).amount;
		
		costLabel.text = goldCost.ToString();
		// The cost turns gray when the player cannot currently spend that much gold.
		costLabel.color = ClientManager.client.userData.resources.gold.CanSpend(goldCost) ? Color.white : Color.gray;
		costLabel.Commit();
		
		// The shown time is the armoury's GetProcessTime result for the item's base time.
		int processTime = ClientManager.client.userData.village.GetArmoury().GetProcessTime(itemInfo.time);
		
		timeLabel.UpdateValue(processTime.FormatTimeLeftShort());
		
		bool hasRequirements = Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, itemInfo.craftRequirements);
		craftButton.Refresh(hasRequirements);

		// Both requirement labels are hidden first, and only the locked branch below shows them
		// again.
		reqLabel1.gameObject.SetActive(false);
		reqLabel2.gameObject.SetActive(false);		
		
		// A row is locked only when the item has requirements that are unmet. Locked rows hide
		// cost, time and button label and show the first requirement's two text lines.
		if(itemInfo.craftRequirements.Count > 0 && !hasRequirements)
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
			craftButtonLabel.gameObject.SetActive(false);
			
			bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
			bgMid.config.color = GameColours.UI_ITEM_LOCKED;
			bgRight.config.color = GameColours.UI_ITEM_LOCKED;			
		}
		else
		{
			titleLabel.color = GameColours.UI_ITEM_TITLE_UNLOCKED;
			
			costLabel.gameObject.SetActive(true);
			timeLabel.gameObject.SetActive(true);
			craftButtonLabel.gameObject.SetActive(true);
			
			bgLeft.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgMid.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgRight.config.color = GameColours.UI_ITEM_UNLOCKED;			
		}
		
		// The meshes are regenerated after the colour change so the backgrounds show the new
		// colour.
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
				
		
		float curX = 11.8f;
		float gapX = 7;
		
		// Passes an empty enchantment list along with the item's slot count.
		enchantmentSlots.Init(
			new Client.Data.ItemDef(){itemId = itemInfo.id}, 
			new List<Client.Data.EnchantmentDef>(), 
			itemInfo.slots, 
			EnchantmentIcon.Mode.INSTANCE,
			0.5f);
		
		// Moves the slot visuals, inactive ones included, onto this row's layer.
		foreach(Transform t in enchantmentSlots.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = gameObject.layer;
        }
		
		// The info block starts at 11.8 plus 7 per slot, so three slots place it at x = 32.8.
		curX += gapX * itemInfo.slots;
		
		Vector3 spos = infoLabel.transform.parent.localPosition;
		spos.x = curX;
		infoLabel.transform.parent.localPosition = spos;
		
		// The damage source differs by weapon type; a bow reads its arrow's damage. A weapon type
		// not listed leaves the label text as it was.
		if(itemInfo.type == ItemInfo.Type.Weapon)
		{
			switch((itemInfo as WeaponInfo).weaponType)
			{
			case WeaponInfo.Type.Sword:
				infoLabel.text = (itemInfo as SwordInfo).damage + " Damage";
				break;
			case WeaponInfo.Type.Bow:
				infoLabel.text = CodexItems.instance.GetArrow((itemInfo as BowInfo).arrow).damage + " Damage";
				break;
			case WeaponInfo.Type.Staff:
				infoLabel.text = (itemInfo as StaffInfo).rangeDamage + " Damage";
				break;
			case WeaponInfo.Type.Hammer:
				infoLabel.text = (itemInfo as HammerInfo).damage + " Damage";
				break;
			}
			
			infoIcon.material.mainTexture = Resources.Load("stats/icon_attackdamage") as Texture2D;
		}
		else
		if(itemInfo.type == ItemInfo.Type.Armour)
		{
			// Cleared so the first bonus gets no leading newline; two bonuses become two lines of
			// "amount name".
			infoLabel.text = string.Empty;
			
			(itemInfo as ArmourItemInfo).bonuses.ForEach(obj 
				=> {

				if(infoLabel.text.Length > 0)
				infoLabel.text += "\n";

				LexiconBonus lb = CodexLexicon.instance.GetBonus(obj.type);
					
				infoLabel.text += obj.amount + " " + lb.name;
				
				}
			);
			
			infoIcon.material.mainTexture = Resources.Load("stats/icon_armour") as Texture2D;
		}
		
		infoLabel.Commit();
		
		// The owned-count badge appears only when at least one of this item is in the inventory.
		int amount = ClientManager.client.userData.inventory.GetAmountOfItem(itemInfo.id);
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
