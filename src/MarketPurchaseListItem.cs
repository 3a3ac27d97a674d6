/*
 * Displays one market entry and handles buying it. Init stores the entry, looks up its item info
 * by id and calls Refresh. Refresh colours the row by whether the player meets the item's use
 * requirements, then shows the price, the item's stats and how many the player already owns. A
 * released click on the purchase button runs BuyItem, which picks one currency in a fixed order:
 * crystal if the entry lists a crystal cost, else arclite, else gold. It then spends that currency
 * locally, sends an alliance purchase request, or opens a menu saying why it can't, and Refresh
 * uses the same order to choose the button style and cost icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MarketPurchaseListItem : MonoBehaviour
{
    /// <summary>
    /// The three background pieces are tinted together in Refresh, locked or unlocked colour, and
    /// then have their meshes regenerated so the new colour shows.
    /// </summary>
    public GeekSprite											bgLeft;
	public GeekSprite											bgMid;
	public GeekSprite											bgRight;
	public GeekSprite9Slice										buttonBG;
	public MarketPurchaseButton									purchaseButton;
	public tk2dTextMesh											purchaseButtonLabel;
	public UICurrencyText										costInfo;
	public GeekSprite											costIcon;
	public tk2dTextMesh											costLabel;
	public tk2dTextMesh											reqLabel1;
	public tk2dTextMesh											reqLabel2;
	/// <summary>
	/// Set by Init; its costs list decides both the displayed price and which currency BuyItem
	/// spends.
	/// </summary>
	public MarketItemInfo										marketItemDef;
	public tk2dTextMesh											titleLabel;
	public tk2dTextMesh											extraLabel;
    public tk2dTextMesh                                         infoLabel;
    public InventoryItemIcon									itemIcon;
    /// <summary>
    /// Looked up by Init from the market entry's item id; Refresh and BuyItem read its name,
    /// requirements and slots, so Init has to run before either of them.
    /// </summary>
    public ItemInfo                                             itemInfo;
    public GameObject											amountInfo;
    public tk2dTextMesh											amountLabel;
	public EnchantmentSlotsHorizontal 							enchantmentSlots;

	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so a disabled row gets no input and
		// re-enabling it doesn't attach the handler twice.
		this.purchaseButton.inputElement.inputAction += this.HandleinputAction;
	}
	
	private void OnDisable()
	{
		this.purchaseButton.inputElement.inputAction -= this.HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Only the release of a press that counts as a click, on this row's own purchase button,
		// starts a purchase.
		if (action == InputElement.InputAction.UP && input.IsConsideredClick() && element == this.purchaseButton.inputElement) {
            this.BuyItem();
		}
	}

    private void BuyItem()
    {
        // The parameterless entry point keeps the warning about an already-known blueprint turned
        // on.
        this.BuyItem(true);
    }

    private void BuyItem(bool isCheckWarning)
    {
        // When HasRequirements returns true the purchase goes ahead; when it returns false the
        // final else shows the "NOT YET!" alert instead.
        bool isLocked = Requirement.HasRequirements(ClientManager.client.userData, this.itemInfo.useRequirements);
        if (isLocked)
        {
            // successSpend marks a local crystal or gold purchase and successAlliance an arclite
            // guild purchase; a spend left at -1 means that currency was not used.
            bool successSpend = false;
            bool successAlliance = false;
            int crystalSpend = -1;
            int goldSpend = -1;
            // check crystal or gold
            Cost crystalCost = this.marketItemDef.costs.Find(delegate (Cost obj)
            {
                return obj.type == Cost.Type.Crystal;
            });
            // -1 means the entry has no crystal cost; a crystal cost of 0 still takes the crystal
            // path because the test is >= 0.
            int reqCrystal = -1;
            if(crystalCost != null)
            {
                // has crystal cost
                reqCrystal = crystalCost.amount;
            }
            if(reqCrystal >= 0)
            {
                // spend crystal
                if(ClientManager.client.userData.resources.crystal.CanSpend(reqCrystal))
                {
                    // spent ok, buy the item
                    successSpend = true;
                    crystalSpend = reqCrystal;
                }
                else
                {
                    // open crystal menu
                    WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams
                    {
                        crystalNeeded = reqCrystal - ClientManager.client.userData.resources.crystal.GetAmount(),
                        crystalAction = "buy a " + this.itemInfo.name,
                        finishFunc = this.BuyItem
                    });
                }
            }
            else
            {
                // check for arclite
                Cost arcliteCost = this.marketItemDef.costs.Find(delegate (Cost obj)
                {
                    return obj.type == Cost.Type.Arclite;
                });
                int reqArclite = -1;
                if (arcliteCost != null)
                {
                    reqArclite = arcliteCost.amount;
                }
                if (reqArclite >= 0)
                {
                    // Arclite comes from the guild, so the player must be in one, hold rank
                    // LEADER_2 or higher, and the guild must hold at least the cost in shards;
                    // each failure gets its own alert.
                    if (ClientManager.client.userData.IsInAlliance())
                    {
                        if (ClientManager.client.userData.alliance.GetMe().rank >= AllianceMemberRankType.LEADER_2)
                        {
                            // spent ok, buy for alliance
                            if (ClientManager.client.userData.alliance.shards >= reqArclite)
                            {
                                successAlliance = true;
                            }
                            else
                            {
                                // open alert menu
                                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                                {
                                    title = "CAN'T BUY",
                                    message = "Your guild doesn't have enough Arclite Shards for this yet!",
                                    but1Text = "OK",
                                    but1Colour = Color.white
                                });
                            }
                        }
                        else
                        {
                            // open alert menu
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                            {
                                title = "CAN'T BUY",
                                message = "You need to be a Leader or General to use your guild's Arclite Shards.",
                                but1Text = "OK",
                                but1Colour = Color.white
                            });
                        }
                    }
                    else
                    {
                        // open alert menu
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                        {
                            title = "CAN'T BUY",
                            message = "You need to be in a Guild to buy with Arclite Shards.",
                            but1Text = "OK",
                            but1Colour = Color.white
                        });
                    }
                }
                else
                {
                    // check for gold
                    Cost goldCost = this.marketItemDef.costs.Find(delegate (Cost obj)
                    {
                        return obj.type == Cost.Type.Gold;
                    });
                    // With no gold cost in the list, the affordability check runs against 99999
                    // rather than 0.
                    int reqGold = 99999;
                    if (goldCost != null)
                    {
                        reqGold = goldCost.amount;
                    }
                    // spend gold
                    if (ClientManager.client.userData.resources.gold.CanSpend(reqGold))
                    {
                        // spent ok, buy the item
                        successSpend = true;
                        goldSpend = reqGold;
                    }
                    else
                    {
                        // open gold menu
                        WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams
                        {
                            goldNeeded = reqGold - ClientManager.client.userData.resources.gold.GetAmount(),
                            goldMessage = "buy a " + this.itemInfo.name,
                            confirmFunc = this.BuyItem
                        });
                    }
                }
            }
            // actually do the buying from the alliance
            if (successAlliance)
            {
                // send request
                List<FreezerRequest> requests = new List<FreezerRequest>();
                // Nothing is spent locally for an arclite purchase; the request goes out through
                // TinyMessageMenu and its result comes back to HandleArclitePurchaseComplete.
                requests.Add(new PurchaseItemAllianceRequest(this.marketItemDef.itemId));
                WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
                {
                    message = "Purchasing",
                    requests = requests,
                    successMessage = "Purchased\n for guild!",
                    resolveFunc = HandleArclitePurchaseComplete
                });
            }
            // actually do the buying
            else if (successSpend)
            {
                // build the item to check if we have the room
                ItemDef refItemDef = new ItemDef
                {
                    itemId = this.marketItemDef.itemId,
                    amount = 1
                };
                // Room is checked for a single unit, the same amount that is collected below.
                if (ClientManager.client.userData.inventory.CanAddItem(refItemDef))
                {
                    bool hasBlueprintMessage = false;
                    // If the blueprint is already known, nothing is bought on this pass; YES calls
                    // BuyItem(false), which re-runs every check but skips this warning, and NO
                    // just closes the alert.
                    if (isCheckWarning && refItemDef.IsBlueprint() && ItemDef.CheckBlueprintExist(refItemDef.GetInfo() as BlueprintInfo))
                    {
                        hasBlueprintMessage = true;
                        // show message
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                        {
                            title = "HOLD ON",
                            message = "You already know this blueprint - buy anyway?",
                            but1Text = "YES",
                            but1Func = delegate () { this.BuyItem(false); },
                            but2Text = "NO",
                            but2Colour = Color.white
                        });
                    }
                    // Buying only goes ahead when no warning was opened on this pass.
                    if (!hasBlueprintMessage)
                    {
                        // track that we are buying
                        TrackingManager.Track("BuyItem", this.marketItemDef.itemId);
                        TrackingManager.TrackBuyItem(this.marketItemDef.itemId);
                        TrackingManager.TrackGAEvent("Player", "Buy Item", this.marketItemDef.itemId.ToString());
                        Dictionary<string, object> customParams = new Dictionary<string, object>();
                        customParams.Add("itemId", this.marketItemDef.itemId);
                        // Amounts are only logged when above zero, so a free crystal item logs
                        // just its itemId.
                        if (crystalSpend > 0)
                        {
                            customParams.Add("crystal", crystalSpend);
                        }
                        if (goldSpend > 0)
                        {
                            customParams.Add("gold", goldSpend);
                        }
                        TrackingManager.TrackUnity("BuyItem", customParams);
                        // spend the cost
                        ItemDef buyItemDef = new ItemDef
                        {
                            itemId = this.marketItemDef.itemId,
                            amount = 1
                        };
                        // SpendCosts gets the entry's whole costs list; the spend and the collect
                        // log the same reason string, e.g. "Purchasing 1 Sword from Market".
                        Cost.SpendCosts(ClientManager.client.userData, this.marketItemDef.costs, "Purchasing " + buyItemDef.amount + " " + buyItemDef.GetInfo().name + " from Market");
                        ItemDef.CollectItem(buyItemDef, "Purchasing " + buyItemDef.amount + " " + buyItemDef.GetInfo().name + " from Market");
                        // missions
                        ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.MarketPurchase, string.Empty, buyItemDef.itemId, 1);
                        // close window
                        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
                        {
                            message = "Item Purchased!",
                            overrideTime = 1f,
                            closeFunc = delegate () { }
                        });
                    }
                }
                else
                {
                    // open alert menu
                    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                    {
                        title = "NO ROOM!",
                        message = "You can't buy this, your inventory is full!",
                        but1Text = "OK",
                        but1Colour = Color.white
                    });
                }
            }
        }
        else
        {
            // open alert menu
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "NOT YET!",
                message = "You need to be " + this.itemInfo.useRequirements[0].GetText() + " to buy a " + this.itemInfo.name,
                but1Text = "OK",
                but1Colour = Color.white
            });
        }
    }

    private void HandleArclitePurchaseComplete(JSONWrapper json, bool success, string message)
    {
        // Only a failure gets an alert, showing the message passed back; on success the
        // TinyMessageMenu's successMessage is all the player sees.
        if (!success)
        {
            // open alert menu
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "OOPS",
                message = message,
                but1Text = "OK"
            });
        }
    }

	/// <summary>
	/// Must be called before the row is shown: it sets both fields that Refresh and BuyItem read,
	/// then draws the row.
	/// </summary>
	public void Init(MarketItemInfo marketItemDef)
	{
		this.marketItemDef = marketItemDef;
		this.itemInfo = CodexItems.instance.GetItem(marketItemDef.itemId);
		this.Refresh();
	}

	public void Refresh()
	{
		this.titleLabel.text = this.itemInfo.name.ToUpper();
		this.extraLabel.text = this.marketItemDef.offer;
		this.extraLabel.Commit();
		// The countdown is appended only while the expiry is still ahead of server-adjusted time,
		// e.g. 3725.6 seconds left is floored to 3725 before formatting.
		if(this.marketItemDef.expiry.sec > ClientManager.client.serverAdjustedUTC.sec) {
			this.extraLabel.text += " " + Mathf.FloorToInt(ClientManager.client.SecondsUntil(this.marketItemDef.expiry)).FormatTimeLeft() + " left!";
		}
		this.itemIcon.Init(InventoryItemIcon.Mode.DEFAULT, new ItemDef
		                   {
			                    itemId = this.marketItemDef.itemId
		                   },
		                   ItemDefMenu.Mode.INFO
		                   );

        // the width from the start of the container to taking into account the icon width and the default padding
        float width = 11.8f;
        // takes into account the slot width and the default padding
        float widthInc = 8f;

        // start of with no req labels and the item unlocked
        this.reqLabel1.gameObject.SetActive(false);
        this.reqLabel2.gameObject.SetActive(false);
        // Same test as BuyItem: true means the requirements are met, so the false branch below
        // draws the row as locked.
        bool isLocked = Requirement.HasRequirements(ClientManager.client.userData, this.itemInfo.useRequirements);
        // locked states
        if (!isLocked)
        {
            // A locked row shows both parts of its first requirement in place of the price and
            // label, and its button takes the locked style.
            this.titleLabel.color = Color.grey;
            this.bgLeft.config.color = GameColours.UI_MARKET_LOCKED;
            this.bgMid.config.color = GameColours.UI_MARKET_LOCKED;
            this.bgRight.config.color = GameColours.UI_MARKET_LOCKED;
            this.reqLabel1.text = this.itemInfo.useRequirements[0].GetText1().ToUpper();
            this.reqLabel1.Commit();
            this.reqLabel1.gameObject.SetActive(true);
            this.reqLabel2.text = this.itemInfo.useRequirements[0].GetText2().ToUpper();
            this.reqLabel2.Commit();
            this.reqLabel2.gameObject.SetActive(true);
            this.costInfo.gameObject.SetActive(false);
            this.purchaseButtonLabel.gameObject.SetActive(false);
            this.buttonBG.ChangeToLocked();
        }
        else
        {
            // Requirement labels stay hidden because both were switched off above.
            this.titleLabel.color = Color.white;
            this.bgLeft.config.color = GameColours.UI_MARKET_UNLOCKED;
            this.bgMid.config.color = GameColours.UI_MARKET_UNLOCKED;
            this.bgRight.config.color = GameColours.UI_MARKET_UNLOCKED;
            this.costInfo.gameObject.SetActive(true);
            this.purchaseButtonLabel.gameObject.SetActive(true);
        }

		// check crystal or gold currencies
		Cost crystalCost = this.marketItemDef.costs.Find(delegate(Cost obj) {
			return obj.type == Cost.Type.Crystal;
		});
		int crystalReq = -1;
		if(crystalCost != null) {
			// has crystal cost
			crystalReq = crystalCost.amount;
		}
		// Crystal wins over arclite and gold, as in BuyItem; the button background is only
		// restyled for an unlocked row, so a locked row keeps its locked style.
		if(crystalReq >= 0) {
            if (isLocked)
            {
                this.buttonBG.ChangeToCrystal();
            }
			this.costIcon.SwapSprite( new GeekSpriteReference("_IconSpritesManager", "icon_crystal" ) );
			// The cost text turns grey when the player can't currently afford the price.
			this.costLabel.color = ClientManager.client.userData.resources.crystal.CanSpend(crystalReq) ? Color.white : Color.gray;
			this.costInfo.UpdateValue(crystalReq);
		}
        else
        {
            // check for arclite
            Cost arcliteCost = this.marketItemDef.costs.Find(delegate (Cost obj)
            {
                return obj.type == Cost.Type.Arclite;
            });
            int arcliteReq = -1;
            if (arcliteCost != null)
            {
                arcliteReq = arcliteCost.amount;
            }
            if (arcliteReq >= 0)
            {
                if (isLocked)
                {
                    this.buttonBG.ChangeToArclite();
                }
                this.costIcon.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_arcliteshard"));
                // Arclite affordability is judged by Cost.CheckCost against the whole user data
                // rather than the player's own resources.
                this.costLabel.color = Cost.CheckCost(ClientManager.client.userData, arcliteCost) ? Color.white : Color.gray;
                this.costInfo.UpdateValue(arcliteReq);
            }
            else
            {
                // check for gold
                if (isLocked)
                {
                    this.buttonBG.ChangeToGold();
                }
                Cost goldCost = this.marketItemDef.costs.Find(delegate (Cost obj)
                {
                    return obj.type == Cost.Type.Gold;
                });
                // As in BuyItem, a missing gold cost falls back to 99999, so the row then shows
                // 99999.
                int goldReq = 99999;
                if (goldCost != null)
                {
                    goldReq = goldCost.amount;
                }
                if (goldReq >= 0)
                {
                    this.costLabel.color = ClientManager.client.userData.resources.gold.CanSpend(goldReq) ? Color.white : Color.gray;
                    this.costInfo.UpdateValue(goldReq);
                }
            }
        }

        // Committed after both the colour and the text have been set.
        this.titleLabel.Commit();
        
        // redraw the bg
        this.bgLeft.RegenerateMesh();
        this.bgMid.RegenerateMesh();
        this.bgRight.RegenerateMesh();

        // info section
        width += widthInc * this.itemInfo.slots;
        // The x offset is 11.8 plus 8 per enchantment slot, e.g. 2 slots put the info label at
        // 27.8.
        Vector3 temp = this.infoLabel.transform.localPosition;
        temp.x = width;
        this.infoLabel.transform.localPosition = temp;
        if(this.itemInfo.type == ItemInfo.Type.Weapon)
        {
            // Weapon items are cast to SwordInfo to read their damage.
            this.infoLabel.text = (this.itemInfo as SwordInfo).damage + " Damage";
        }
        else if(this.itemInfo.type == ItemInfo.Type.Armour)
        {
            this.infoLabel.text = string.Empty;
            (this.itemInfo as ArmourItemInfo).bonuses.ForEach(delegate(Bonus obj) {
                if(this.infoLabel.text.Length > 0)
                {
                    this.infoLabel.text += "\n";
                }
                LexiconBonus lexiconBonus = CodexLexicon.instance.GetBonus(obj.type);
                this.infoLabel.text += "+" + obj.amount + " " + lexiconBonus.name;
            });
        }
        this.infoLabel.Commit();

        // amount
        int invAmount = ClientManager.client.userData.inventory.GetAmountOfItem(this.itemInfo.id);
        // The owned-count badge appears only when the inventory holds at least one of this item.
        if(invAmount > 0)
        {
            this.amountInfo.SetActive(true);
            this.amountLabel.text = invAmount.ToString();
            this.amountLabel.Commit();
        }
        else
        {
            this.amountInfo.SetActive(false);
        }
	}
}
