/*
 * Shows a details window for one inventory item and turns button clicks into an item action that
 * is reported back to whoever opened it. ProcessOpen stores the ItemDefMenuParams and calls
 * Refresh. Refresh fills the labels, rarity, requirement, craft-cost slots and stat panels, hides
 * every action button, and then re-shows the buttons that param.mode allows. Clicks arrive in
 * HandleinputAction, which acts at once (sell, use, upgrade), opens an alert or gift-pack window,
 * or records an Action in doAction and closes. When the window is destroyed, FinaliseDestroy
 * passes any recorded action and the item to param.doFunc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

/// <summary>
/// The param and itemInfo fields are set by ProcessOpen and Refresh and are read by every click
/// handler, so the handlers depend on the window having been opened first.
/// </summary>
public class ItemDefMenu : Window2 {

    /// <summary>
    /// The result passed to param.doFunc on destroy, where NONE means nothing is reported. SELL
    /// means some of the stack is left, and SELL_ALL means the window closed because none is left.
    /// </summary>
    public enum Action {
        NONE,
        SELL,
        SELL_ALL,
        USE,
        KEEP,
        ATTACH,
        DETACH,
        CARRY
    }

    /// <summary>
    /// Selects which action buttons Refresh shows and how the shared buttons are labelled.
    /// </summary>
    public enum Mode {
        DEFAULT,
        CLEARING,
        ATTACH,
        DETACH,
        NEW,
        INFO,
        CARRY,
        NEW_USE,
        ICON,
        DONATE,
        /// <summary>
        /// These three names share their underlying values with ATTACH or DETACH. A switch on
        /// param.mode therefore treats them exactly like those cases, and ToString on such a value
        /// may give either name.
        /// </summary>
        BUTTONS = ATTACH, ITEMMENUATTACH = DETACH, ATTACH_QUANTITY = DETACH // an empty attach slot adds, a filled one detaches
    }
    
    public GeekSprite geekSprite;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel;
    /// <summary>
    /// Shown only in modes and cases where the item has a positive sell price; Refresh sets its
    /// value from itemInfo.sellPrice.
    /// </summary>
    public UICurrencyText sellPrice;
    public tk2dTextMesh amountLabel;
    /// <summary>
    /// Refresh copies this local position onto the quantity label in NEW and NEW_USE modes when the
    /// stack has more than one item.
    /// </summary>
    public Transform amountHighPos;
    public tk2dTextMesh warningLabel;
    public InputElement closeButton;
    public InputElement sellButton;
    public InputElement redeemButton;
    public InputElement carryButton;
    public InputElement attachButton;
    public InputElement detachButton;
    public InputElement sellLowButton;
    public InputElement useButton;
    public InputElement upgradeButton;
    public InputElement keepButton;

    public ItemDefArmourItemPanel armourItemInfoPanel;
    public ItemDefSwordPanel swordInfoPanel;
    public EnchantmentSlotsHorizontal enchantmentIcons;
    public InventoryItemIcon itemIcon;

    public GameObject requirementInfo;
    public tk2dTextMesh requirementLabel;

    public tk2dTextMesh rarityLabel;

    public GameObject craftInfo;
    
    public ItemSlotsHorizontal craftItemSlots;

    /// <summary>
    /// Set once in ProcessOpen. Its doFunc receives the final action, and the sell buttons
    /// overwrite its closeFunc.
    /// </summary>
    private ItemDefMenuParams param;
    /// <summary>
    /// Recomputed by every Refresh. For individual unit items it comes from the unit's type rather
    /// than from the item itself.
    /// </summary>
    private ItemInfo itemInfo;
    /// <summary>
    /// Empty means Keep is allowed. In NEW mode Refresh fills it when ItemDef.CanKeep fails, and a
    /// Keep click then shows it as an alert instead of closing.
    /// </summary>
    private string keepError = string.Empty;
    /// <summary>
    /// Read only in FinaliseDestroy. Setting it without closing, as redeem does, reports the action
    /// only when the window is closed later.
    /// </summary>
    private Action doAction = Action.NONE;

    /// <summary>
    /// Routes all the buttons and the background to one handler, which tells them apart by
    /// reference. Disable must remove the same set so that handlers do not pile up when the window
    /// is enabled again.
    /// </summary>
    protected override void Enable() {
        closeButton.inputAction += HandleinputAction;
        sellButton.inputAction += HandleinputAction;
        redeemButton.inputAction += HandleinputAction;
        attachButton.inputAction += HandleinputAction;
        detachButton.inputAction += HandleinputAction;
        carryButton.inputAction += HandleinputAction;
        sellLowButton.inputAction += HandleinputAction;
        useButton.inputAction += HandleinputAction;
        upgradeButton.inputAction += HandleinputAction;
        keepButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable() {
        closeButton.inputAction -= HandleinputAction;
        sellButton.inputAction -= HandleinputAction;
        redeemButton.inputAction -= HandleinputAction;
        attachButton.inputAction -= HandleinputAction;
        detachButton.inputAction -= HandleinputAction;
        carryButton.inputAction -= HandleinputAction;
        sellLowButton.inputAction -= HandleinputAction;
        useButton.inputAction -= HandleinputAction;
        upgradeButton.inputAction -= HandleinputAction;
        keepButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Only CLICK is handled. Background clicks match none of the branches, so they do nothing.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        switch (action) {
            case InputElement.InputAction.CLICK:
                if (element == closeButton) {
                    doAction = Action.NONE;
                    CloseSelf();
                }
                else if (element == sellButton) {
                    // Sells one item with both checks active. closeFunc is assigned even when an
                    // alert stops the sale, so stacks are reprocessed when the window later
                    // closes.
                    SellItem(false, false, 1);
                    param.closeFunc = () => {
                        ClientManager.client.userData.inventory.ReprocessItemStacks();
                    };
                }
                else if (element == redeemButton) {
                    // Records USE but leaves this window open, so doFunc only hears of it once
                    // this window is destroyed; doFunc and onAddItemsFunc are handed on to the
                    // result window.
                    doAction = Action.USE;
                    WindowManager2.GetInstance().OpenWindow<RedeemGiftPackResultMenu>(new RedeemGiftPackResultMenuParams() {
                        giftPack = param.itemDef,
                        onDoFunc = param.doFunc,
                        onAddItemsFunc = param.onAddItemsFunc
                    });
                }
                else if (element == attachButton) {
                    // Equipped items cannot be attached. The message uses the lowercased mode
                    // name, so in DONATE mode, where this button reads DONATE, it says "You can't
                    // donate an equipped item!".
                    if (ClientManager.client.userData.profile.hero.HasEquipped(param.itemDef)) {
                        // alert user
                        AlertMenuParams alertParams = new AlertMenuParams();
                        alertParams.title = "OOPS";
                        alertParams.message = "You can't " + param.mode.ToString().ToLower() + " an equipped item!";
                        alertParams.but1Text = "OK";
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(alertParams);
                    }
                    else {
                        doAction = Action.ATTACH;
                        CloseSelf();
                    }
                }
                else if (element == detachButton) {
                    doAction = Action.DETACH;
                    CloseSelf();
                }
                else if (element == carryButton) {
                    // Requirements are checked again at click time, because Refresh only gives a
                    // failing carry button a locked look and does not hide it.
                    if (Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, itemInfo.useRequirements)) {
                        doAction = Action.CARRY;
                        // Force-removes whichever window WindowManager2 reports as previous, then
                        // closes this one, so a successful carry takes both windows down.
                        WindowManager2.GetInstance().ForceRemoveWindow(WindowManager2.GetInstance().GetPreviousWindow());
                        CloseSelf();
                    }
                    else {
                        AlertMenuParams alertParams = new AlertMenuParams();
                        alertParams.title = "OOPS";
                        alertParams.message = "To use " + itemInfo.name + " you need: " + Client.Data.Codex.Requirement.GetDebugText(itemInfo.useRequirements);
                        alertParams.but1Text = "OK";
                        alertParams.but1Colour = UnityEngine.Color.white;
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(alertParams);
                    }
                }
                else if (element == sellLowButton) {
                    // Same path as the sell button, but with the equipped-item confirmation
                    // skipped.
                    SellItem(false, true, 1);
                    param.closeFunc = () => {
                        ClientManager.client.userData.inventory.ReprocessItemStacks();
                    };
                }
                else if (element == useButton) {
                    doAction = Action.USE;
                    UseItem();
                }
                else if (element == upgradeButton) {
                    // Sets no doAction, so the upgrade is not reported to doFunc when the window
                    // closes.
                    UpgradeItem();
                }
                else if (element == keepButton) {
                    // A filled keepError keeps the window open and explains why the item can't be
                    // kept.
                    if (keepError.Length > 0) {
                        // alert user
                        AlertMenuParams alertParams = new AlertMenuParams();
                        alertParams.title = "OOPS";
                        alertParams.message = keepError;
                        alertParams.but1Text = "OK";
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(alertParams);
                    }
                    else {
                        doAction = Action.KEEP;
                        CloseSelf();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sells amount units along one of two paths. NEW and NEW_USE credit gold directly, e.g.
    /// sellPrice 15 and amount 1 submit 15 gold logged as "Gained 15 from selling 1 &lt;name&gt;".
    /// Other modes go through a chain of checks, where an alert's YES button calls this method
    /// again with the matching flag set to true, and then sell through the inventory.
    /// </summary>
    private void SellItem(bool ignoreGoldCheck, bool isIgnoreEquipCheck, int amount) {
        if (param.mode == Mode.NEW || param.mode == Mode.NEW_USE) { //shortcut
            int sellPrice = itemInfo.sellPrice * amount;
            ClientManager.client.userData.SubmitCommand(new CollectGoldCommand() { amount = sellPrice, log = "Gained " + sellPrice + " from selling " + amount + " " + itemInfo.name });
            NotifySell(amount);

            // With a stack of 3, selling 1 leaves amount 2, records SELL and redraws "QUANTITY:
            // 2". When no more than the sold count is left, the action is SELL_ALL and the window
            // closes.
            if (param.itemDef.amount > amount) {
                doAction = Action.SELL;
                param.itemDef.amount -= 1;
                Refresh();
            }
            else {
                doAction = Action.SELL_ALL;
                CloseSelf();
            }
        }
        else {
            // Tracking is sent on every call, including calls that end in an alert and the retry
            // from that alert's YES button.
            TrackingManager.Track("SellItem", param.itemDef.itemId);
            TrackingManager.TrackGAEvent("Player", "Sell Item",param.itemDef.itemId.ToString(),itemInfo.sellPrice);
            TrackingManager.TrackUnity("SellItem", new Dictionary<string, object>() 
            {
                { "itemId", param.itemDef.itemId }, 
                { "price", itemInfo.sellPrice }, 
            });

            // An equipped item gets a plain OK alert and no sale.
            if (ClientManager.client.userData.profile.hero.HasEquipped(param.itemDef)) {
                // alert user
                AlertMenuParams alertParams = new AlertMenuParams();
                alertParams.title = "OOPS";
                alertParams.message = "You can't sell an equipped item!";
                alertParams.but1Text = "OK";
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(alertParams);
            }
            else if(!ClientManager.client.userData.resources.gold.CanAddAmount(itemInfo.sellPrice) && !ignoreGoldCheck) {
                // alert user
                AlertMenuParams alertParams = new AlertMenuParams();
                alertParams.title = "HOLD UP";
                alertParams.message = "You don't have enough gold storage. Sell item anyway?";
                alertParams.but1Text = "YES";
                alertParams.but1Func = delegate() {
                    SellItem(true, isIgnoreEquipCheck, amount);
                };
                alertParams.but2Text = "NO";
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(alertParams);
            }
            else if(ClientManager.client.userData.profile.hero.HasEquipped(param.itemDef) && !isIgnoreEquipCheck) {
                // alert user
                AlertMenuParams alertParams = new AlertMenuParams();
                alertParams.title = "HOLD UP";
                alertParams.message = "You have this item equipped. Sure you want to sell?";
                alertParams.but1Text = "YES";
                alertParams.but1Func = delegate() {
                    SellItem(ignoreGoldCheck, true, amount);
                };
                alertParams.but2Text = "NO";
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(alertParams);
            }
            else {
                // The inventory's return value decides the outcome: true records SELL_ALL and
                // closes, and false records SELL and refreshes so the reduced stack is shown.
                var closeItemWindow = ClientManager.client.userData.inventory.SellItem(param.itemDef, amount);
                NotifySell(amount);
                if (closeItemWindow) {
                    doAction = Action.SELL_ALL;
                    CloseSelf();
                }
                else {
                    doAction = Action.SELL;
                    Refresh();
                }
            }
        }
    }

    /// <summary>
    /// Builds the sell notification from itemDef.GetSellPrice, not from itemInfo.sellPrice, and
    /// does not multiply it by amount. For example, amount 2 at price 10 gives "Sold 2
    /// &lt;plural&gt; for 10 Gold", and a price of 0 or less gives "Discarded 2 &lt;plural&gt;".
    /// </summary>
    private void NotifySell(int amount) {
        string sellMsg = string.Empty;
        int price = param.itemDef.GetSellPrice();
        if (price > 0) {
            sellMsg = "Sold " + amount + " " + (amount == 1 ? itemInfo.name : itemInfo.plural) + " for " + price + " Gold";
        }
        else {
            sellMsg = "Discarded " + amount + " " + (amount == 1 ? itemInfo.name : itemInfo.plural);
        }

        GameNotificationManager.instance.AddNotification(new GameNotification() {
            type = GameNotification.Type.Gold,
            date = MongoDate.NowUTC,
            message = sellMsg
        });
    }

    /// <summary>
    /// Unit items go to the training camp only if it exists and can take the whole stack amount.
    /// Other items must pass ItemDef.CheckUseItem; if they fail, nothing happens and no alert is
    /// shown here.
    /// </summary>
    private void UseItem() {
        if (param.itemDef.IsUnit()) {
            TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
            if (camp != null && camp.CanAddTroops(param.itemDef.amount)) {
                ItemDef.CollectItem(param.itemDef, " Collected unit");
                CloseSelf();
            }
            else {
                // alert user
                AlertMenuParams alertParams = new AlertMenuParams();
                alertParams.title = "NO ROOM";
                alertParams.message = "You don't have any enough space in your camp!";
                alertParams.but1Text = "OK";
                alertParams.but1Colour = Color.white;
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(alertParams);
            }
        }
        else {
            if (ItemDef.CheckUseItem(param.itemDef)) {
                if (ClientManager.client.userData.inventory.CanAddItem(param.itemDef)) {
                    ItemDef.CollectItem(param.itemDef, string.Empty);
                    // A blueprint is taken out of the inventory after its contents are collected.
                    if (param.itemDef.IsBlueprint()) {
                        ClientManager.client.userData.inventory.RemoveItem(param.itemDef); //eat it
                    }
                    CloseSelf();
                }
                else {
                    // alert user
                    AlertMenuParams alertParams = new AlertMenuParams();
                    alertParams.title = "NO ROOM";
                    alertParams.message = "You don't have any enough space in your inventory.";
                    alertParams.but1Text = "Inventory";
                    alertParams.but1Colour = Color.white;
                    // Opens the inventory in CLEARING mode so space can be freed; in that mode
                    // Refresh does not offer redeem for gift packs.
                    alertParams.but1Func = delegate() {
                        WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() {
                            itemMode = ItemDefMenu.Mode.CLEARING
                        });
                    };
                    alertParams.but2Text = "Later";
                    alertParams.but2Colour = Color.white;
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(alertParams);
                }
            }
        }
    }

    /// <summary>
    /// Removes upgradeCount items of this id and adds one new ItemDef carrying upgradeItemId. For
    /// example, with 5 held and upgradeCount 3, 2 are left plus the upgraded item. Refresh shows
    /// the button only when the stack holds at least upgradeCount.
    /// </summary>
    private void UpgradeItem() {
        if (itemInfo.upgradeItemId > 0) {
            ItemDef upgradedItem = new ItemDef() { itemId = itemInfo.upgradeItemId };
            ClientManager.client.userData.inventory.RemoveAmountOfItem(param.itemDef.itemId, itemInfo.upgradeCount);
            ClientManager.client.userData.inventory.AddItem(upgradedItem, true);
            CloseSelf();
        }
    }

    /// <summary>
    /// Redraws the whole window and is called again after a partial sell. A common section runs for
    /// everyone, and the mode-specific buttons are added only when the client is logged in.
    /// </summary>
    private void Refresh() {

        //Common
        if (param.itemDef.IsUnitInd()) {
            UnitIndDef unit = null;
            if (param.itemDef.itemId == ItemIDs.UNIT_IND) {
                unit = ClientManager.client.userData.village.GetTrainingCamp().GetTroopById((int)param.itemDef.damage);
            }
            else if (param.itemDef.itemId == ItemIDs.UNIT_IND_EXPEDITION) {
                unit = ClientManager.client.userData.missions.FindTroopById((int)param.itemDef.damage);
            }

            titleLabel.text = unit.name;
            descriptionLabel.text = "Level " + unit.displayLevel + " " + CodexUnits.instance.Get(unit.type).name;
            itemInfo = CodexItems.instance.GetItem(Client.Data.Codex.UnitInfo.GetItemIdByType(unit.type));
        }
        else {
            itemInfo = param.itemDef.GetInfo();
            titleLabel.text = itemInfo.name;
            if (param.itemDef.IsUnit()) {
                // For other unit items, damage holds a level, and a negative value drops the
                // prefix. For example, damage 3 gives "Level 3 " followed by the description.
                descriptionLabel.text = ((param.itemDef.damage >= 0 ? "Level " + param.itemDef.damage + " " : string.Empty)) + itemInfo.description;
            }
            else {
                // A positive limit is appended to the description, e.g. limitPerAttack 2 adds ".
                // Only 2 can be used per attack".
                descriptionLabel.text = itemInfo.description + (itemInfo.limitPerAttack > 0 ? ". Only " + itemInfo.limitPerAttack + " can be used per attack" : string.Empty);
            }
        }

        titleLabel.Commit();
        descriptionLabel.Commit();

        rarityLabel.gameObject.SetActive(true);
        // Common and unlisted rarities hide the label, so only Rare, Epic and Legendary are shown.
        switch (itemInfo.rarity) {
            case ItemInfo.Rarity.Legendary:
                rarityLabel.text = "LEGENDARY!";
                rarityLabel.color = GameColours.RARITY_LEGENDARY;
                break;
            case ItemInfo.Rarity.Epic:
                rarityLabel.text = "EPIC!";
                rarityLabel.color = GameColours.RARITY_EPIC;
                break;
            case ItemInfo.Rarity.Rare:
                rarityLabel.text = "RARE!";
                rarityLabel.color = GameColours.RARITY_RARE;
                break;
            case ItemInfo.Rarity.Common: 
                rarityLabel.gameObject.SetActive(false);
                break;
            default:
                rarityLabel.gameObject.SetActive(false);
                break;
        }
        rarityLabel.Commit();

        // Every action button starts hidden, so a repeated Refresh never keeps a button from the
        // last pass; the mode switch below turns the right ones back on.
        sellButton.gameObject.SetActive(false);
        sellPrice.gameObject.SetActive(false);
        warningLabel.gameObject.SetActive(false);
        attachButton.gameObject.SetActive(false);
        carryButton.gameObject.SetActive(false);
        detachButton.gameObject.SetActive(false);
        redeemButton.gameObject.SetActive(false);
        sellLowButton.gameObject.SetActive(false);
        useButton.gameObject.SetActive(false);
        upgradeButton.gameObject.SetActive(false);
        keepButton.gameObject.SetActive(false);

        // The quantity is shown only for stacks of more than one.
        if (param.itemDef.amount > 1) {
            amountLabel.text = "QUANTITY: " + param.itemDef.amount;
            amountLabel.gameObject.SetActive(true);
            if (param.mode == Mode.NEW || param.mode == Mode.NEW_USE) {
                amountLabel.transform.localPosition = amountHighPos.localPosition;
            }
        }
        else {
            amountLabel.gameObject.SetActive(false);
        }

        requirementInfo.SetActive(false);
        // Only an XpLevel requirement is displayed, as its targetId; other requirement types are
        // not shown here.
        if (itemInfo.useRequirements.Count > 0) {
            var xpLevel = itemInfo.useRequirements.Find(obj => obj.type == Client.Data.Codex.Requirement.Type.XpLevel);
            if (xpLevel != null) {
                requirementInfo.SetActive(true);
                requirementLabel.text = xpLevel.targetId.ToString();
                requirementLabel.Commit();
            }
        }

        craftInfo.SetActive(false);
        // Cost slots appear in INFO mode or for blueprints. A blueprint shows the costs of the
        // item it creates, falling back to its own info when GetItem returns null.
        if (param.mode == Mode.INFO || itemInfo.IsBlueprint()) {
            var itemList = new List<ItemDef>();
            ItemInfo currentCreateInfo;
            if (itemInfo.IsBlueprint()) {
                currentCreateInfo = (itemInfo as BlueprintInfo).GetItem();
                if (currentCreateInfo == null) {
                    currentCreateInfo = itemInfo;
                }
            }
            else {
                currentCreateInfo = itemInfo;
            }

            // Entries are listed as the first gold cost, then the first crystal cost, then every
            // item cost, with gold and crystal given fixed item ids.
            var goldCost = currentCreateInfo.costs.Find(obj => obj.type == Cost.Type.Gold);
            if (goldCost != null) {
                itemList.Add(new ItemDef() { itemId = 100, amount = goldCost.amount });
            }
            var crystalCost = currentCreateInfo.costs.Find(obj => obj.type == Cost.Type.Crystal);
            if (crystalCost != null) {
                itemList.Add(new ItemDef() { itemId = 101, amount = crystalCost.amount });
            }

            var itemCostList = currentCreateInfo.costs.FindAll(obj => obj.type == Cost.Type.Item);
            itemCostList.ForEach(obj => {
                itemList.Add(new ItemDef() { itemId = obj.targetId, amount = obj.amount });
            });

            // When there are no costs, craftInfo stays hidden.
            if (itemList.Count > 0) {
                craftItemSlots.Init(itemList, Mode.INFO, null, true);
                craftInfo.SetActive(true);
            }
        }

        swordInfoPanel.gameObject.SetActive(false);
        armourItemInfoPanel.gameObject.SetActive(false);
        // Only sword weapons get a stat panel and armour gets its own; every other type leaves
        // both panels hidden.
        switch (itemInfo.type) {
            case ItemInfo.Type.Weapon:
                var weaponType = (itemInfo as WeaponInfo).weaponType;
                switch (weaponType) {
                    case WeaponInfo.Type.Sword:
                        swordInfoPanel.Init(param.itemDef);
                        swordInfoPanel.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
                break;
            case ItemInfo.Type.Armour:
                armourItemInfoPanel.Init(param.itemDef);
                armourItemInfoPanel.gameObject.SetActive(true);
                break;
        }

        enchantmentIcons.Init(param.itemDef, param.itemDef.enchantments, itemInfo.slots, EnchantmentIcon.Mode.INSTANCE);

        itemIcon.Init(InventoryItemIcon.Mode.ICON, param.itemDef, Mode.ICON);//enforcing the large icon
    

        // When not logged in, all action buttons stay hidden, so the window is view-only.
        if (!ClientManager.client.isLoggedIn) {
            return;
        }

        //Specific
        #region specific
        Debug.Log("---param.mode:" + param.mode.ToString());
        // Modes without a case, such as ICON, add no buttons. The alias names fall into the ATTACH
        // and DETACH cases.
        switch (param.mode) {
            case Mode.DEFAULT:
            case Mode.CLEARING:
                // Items that aren't owned get no buttons in DEFAULT or CLEARING.
                if (param.itemDef.isOwned) {
                    if (param.itemDef.IsGiftPack()) {
                        if (param.mode != Mode.CLEARING) {
                            redeemButton.gameObject.SetActive(true); //can't open directly from inventory menu
                        }
                    }
                    else {
                        if (param.itemDef.IsBlueprint()) {
                            // A blueprint that is already known shows "Already known" instead of
                            // the use button.
                            if (!ItemDef.CheckBlueprintExist(param.itemDef.GetInfo() as BlueprintInfo)) {
                                useButton.gameObject.SetActive(true);
                            }
                            else {
                                warningLabel.text = "Already known";
                                warningLabel.Commit();
                                warningLabel.gameObject.SetActive(true);
                            }
                        }

                        sellButton.gameObject.SetActive(true);
                        // A zero sell price turns the sell button into a copper DISCARD button,
                        // and the price display stays hidden.
                        if (itemInfo.sellPrice == 0) {
                            sellButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToCopper();
                            sellButton.GetComponentInChildren<tk2dTextMesh>().text = "DISCARD";
                            sellButton.GetComponentInChildren<tk2dTextMesh>().Commit();
                        }
                        else {
                            sellPrice.gameObject.SetActive(true);
                            sellPrice.UpdateValue(itemInfo.sellPrice);
                        }

                        // For example, with upgradeCount 3, a stack of 3 or more shows the upgrade
                        // button.
                        if (itemInfo.upgradeItemId > 0
                            && param.itemDef.amount >= itemInfo.upgradeCount) {
                            upgradeButton.gameObject.SetActive(true);
                        }
                    }
                }
                break;
            case Mode.ATTACH:
                // Bound items show the warning label instead of attach. Its text is not set in
                // this case, so it shows whatever the label already holds.
                if (itemInfo.bound) {
                    warningLabel.gameObject.SetActive(true);
                }
                else {
                    attachButton.gameObject.SetActive(true);
                }
                break;
            case Mode.DONATE:
                if (itemInfo.bound) {
                    warningLabel.gameObject.SetActive(true);
                }
                else {
                    attachButton.gameObject.SetActive(true);
                    // Donate reuses the attach button and its click branch, so a donation is
                    // reported as ATTACH.
                    attachButton.GetComponentInChildren<tk2dTextMesh>().text = "DONATE";
                    attachButton.GetComponentInChildren<tk2dTextMesh>().Commit();
                }
                break;
            case Mode.DETACH:
                detachButton.gameObject.SetActive(true);
                if (param.itemDef.IsUnit()) {
                    // Units are relabelled DISMISS, but a click is still reported as DETACH.
                    detachButton.GetComponentInChildren<tk2dTextMesh>().text = "DISMISS";
                    detachButton.GetComponentInChildren<tk2dTextMesh>().Commit();
                }
                break;
            case Mode.CARRY:
                carryButton.gameObject.SetActive(true);
                var carryLabel = carryButton.GetComponentInChildren<tk2dTextMesh>();
                if (param.itemDef.IsUnit()) {
                    carryLabel.text = "ASSIGN";
                }
                else {
                    carryLabel.text = "CARRY";
                }
                carryLabel.Commit();
                // This only changes the look; the click handler checks the requirements again and
                // shows what is missing.
                if (!Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, itemInfo.useRequirements)) {
                    var carrySprite = carryButton.GetComponentInChildren<GeekSprite9Slice>();
                    carrySprite.ChangeToLocked();
                }
                amountLabel.gameObject.SetActive(false);
                break;
            case Mode.NEW:
                if (param.itemDef.IsGiftPack()) {
                    redeemButton.gameObject.SetActive(true);
                }
                else {
                    // Troop scrolls, gate scrolls and resources get no sell or keep buttons in NEW
                    // mode.
                    if (!param.itemDef.IsTroopScroll() && !param.itemDef.IsGateScroll()
                        && !param.itemDef.IsResource()) {
                        sellLowButton.gameObject.SetActive(true);
                        keepButton.gameObject.SetActive(true);
                        // The error is stored so that a later Keep click shows it; the button is
                        // given a locked look but remains clickable.
                        if (!ItemDef.CanKeep(param.itemDef)) {
                            keepError = ItemDef.GetKeepError(param.itemDef);
                            keepButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
                        }

                        if (itemInfo.sellPrice > 0) {
                            sellPrice.gameObject.SetActive(true);
                            sellPrice.UpdateValue(itemInfo.sellPrice);
                        }
                        else {
                            sellLowButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
                            sellLowButton.GetComponentInChildren<tk2dTextMesh>().text = "DISCARD";
                            sellLowButton.GetComponentInChildren<tk2dTextMesh>().Commit();
                        }
                    }
                }
                break;

            case Mode.NEW_USE:
                if (param.itemDef.IsGiftPack()) {
                    redeemButton.gameObject.SetActive(true);
                }
                else {
                    // NEW_USE always offers the sell button, and offers use unless the item is a
                    // blueprint that is already known.
                    sellLowButton.gameObject.SetActive(true);

                    if (param.itemDef.IsBlueprint()) {
                        if (!ItemDef.CheckBlueprintExist(param.itemDef.GetInfo() as BlueprintInfo)) {
                            useButton.gameObject.SetActive(true);
                        }
                        else {
                            warningLabel.text = "Already known";
                            warningLabel.Commit();
                            warningLabel.gameObject.SetActive(true);
                        }
                    }
                    else {
                        useButton.gameObject.SetActive(true);
                    }

                    if (itemInfo.sellPrice > 0) {
                        sellPrice.gameObject.SetActive(true);
                        sellPrice.UpdateValue(itemInfo.sellPrice);
                    }
                    else {
                        sellLowButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
                        sellLowButton.GetComponentInChildren<tk2dTextMesh>().text = "DISCARD";
                        sellLowButton.GetComponentInChildren<tk2dTextMesh>().Commit();
                    }
                }
                break;
            case Mode.INFO:
                amountLabel.gameObject.SetActive(false);
                break;
        }
        #endregion
    }

    /// <summary>
    /// Refresh runs before tracking, which records the item id and the name of the window manager's
    /// current window, or an empty string when there is none. The coroutine ends at once after
    /// OnOpenComplete.
    /// </summary>
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        param = parameters as ItemDefMenuParams;
        Refresh();
        TrackingManager.Track("ItemInfoLoad", param.itemDef.itemId,
            (WindowManager2.GetInstance().currentWindow != null ? WindowManager2.GetInstance().currentWindow.name : string.Empty));
        TrackingManager.TrackGAEvent("UI","View Item Info",param.itemDef.itemId.ToString());
        OnOpenComplete();
        yield break;
    }

    /// <summary>
    /// An action is reported only when one was recorded and doFunc is set; closing with the close
    /// button leaves doAction at NONE.
    /// </summary>
    public override void FinaliseDestroy() {
        if (doAction != Action.NONE && param.doFunc != null) {
            param.doFunc(doAction, param.itemDef);
        }

        base.FinaliseDestroy();
    }

}

/// <summary>
/// Settings for ItemListMenu. onDo has the same signature as doFunc, existingItems starts as an
/// empty list rather than null, and isAutoClose defaults to true.
/// </summary>
public class ItemListMenuParams : Window2Params {
    public ItemListMenu.FilterType filterType;
    public ItemDefMenu.Mode itemMode;
    public List<ItemDef> existingItems = new List<ItemDef>();
    public System.Action<ItemDefMenu.Action, ItemDef> onDo;
    public bool isShowMarket;
    public bool isAutoClose = true;
}
