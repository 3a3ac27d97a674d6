/*
 * Shows the level step, description and costs for raising one enchantment at a mage tower, and
 * carries out the upgrade when the confirm button is released. Init must run before RefreshDisplay
 * or any click, because it stores the tower, the enchantment and the next-level info that both of
 * them read. ConfirmUpgrade checks four things in order: the tower is idle, requirements are met,
 * there is enough gold, and the full cost list is held. Only when all of them pass are the costs
 * spent, the tower asked to upgrade and the parent menu closed. Each failed check opens an overlay
 * instead, and the gold and busy-tower paths are given ConfirmUpgrade as their callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EnchantmentUpgradePanel : MonoBehaviour {

    public tk2dTextMesh 		levelLabel;
    public tk2dTextMesh			descriptionLabel;
    public GoldCostButton 		confirmUpgradeButton;
    protected MageTowerDef		mageTowerDef;
    protected EnchantmentDef 	enchantmentDef;
    public ItemSlotsHorizontal	conditionItemSlots;
    /// <summary>
    /// Read once in Init and kept. ConfirmUpgrade and the button state in RefreshDisplay use this
    /// stored value instead of calling GetNextLevelInfo again.
    /// </summary>
    EnchantmentLevel			nextLevelInfo;
    private EnchantmentDefMenu 	parentMenu;


    /// <summary>
    /// Must be called before the panel is shown or refreshed, since every other method reads the
    /// fields set here.
    /// </summary>
    public void Init (EnchantmentDefMenu parentMenu, MageTowerDef mageTowerDef,EnchantmentDef enchantmentDef) {
        this.parentMenu=parentMenu;
        this.mageTowerDef=mageTowerDef;
        this.enchantmentDef=enchantmentDef;
        this.nextLevelInfo=enchantmentDef.GetNextLevelInfo();
    }

    /// <summary>
    /// The handler is attached only while the panel is enabled and detached in OnDisable, so it is
    /// never added twice across show and hide cycles.
    /// </summary>
    void OnEnable(){
        this.confirmUpgradeButton.inputElement.inputAction+=HandleinputAction;
    }

    void OnDisable(){
        this.confirmUpgradeButton.inputElement.inputAction-=HandleinputAction;
    }

    /// <summary>
    /// Only a RELEASE on the confirm button's input element starts the upgrade. Every other action
    /// and element is ignored.
    /// </summary>
    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if(action==InputElement.InputAction.RELEASE){
            if (element==confirmUpgradeButton.inputElement){
                ConfirmUpgrade();
            }

        }
    }


    void ConfirmUpgrade(){
        // Any tower status other than Idle skips every cost check and goes to
        // AskFinishCurrentAction at the end.
        if(this.mageTowerDef.status.type==VillageBuildingStatusDef.Type.Idle){

            bool hasRequirement= Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements);

            if(hasRequirement){

                //GoldCost
                int cost =nextLevelInfo.costs.Find(costObj=> costObj.type==Cost.Type.Gold).amount;
                // cost is the amount on the first Gold entry in the next level's costs. Gold is
                // tested on its own first so the shortfall can be reported.
                bool hasGold=ClientManager.client.userData.resources.gold.CanSpend(cost);
                if(hasGold){

                    // HasCosts checks the whole cost list, gold included, so items and other
                    // resources must also be held before anything is spent.
                    bool hasItems= Cost.HasCosts(ClientManager.client.userData, nextLevelInfo.costs);
                    if(hasItems){

                        // Spending comes before UpgradeEnchantment. The label uses the next
                        // display level; for example, displayLevel 3 gives "Upgrading <name> to
                        // L4".
                        Cost.SpendCosts(ClientManager.client.userData, nextLevelInfo.costs, "Upgrading "+this.enchantmentDef.GetInfo().name+
                                                       " to L"+(this.enchantmentDef.displayLevel+1));

                        this.mageTowerDef.UpgradeEnchantment(this.enchantmentDef);

                        parentMenu.ManualClose();
                    }else{
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams { 
                            title = "NOT YET", 
                            message = "You don't have all the components you need!", 
                            but1Text = "OK",
                        });
                    }
                }else{

                    // The shortfall passed on is cost minus the gold held. For example, cost 500
                    // with 320 held gives goldNeeded 180.
                    int amount = cost - ClientManager.client.userData.resources.gold.GetAmount();
                    WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>( new NotEnoughGoldMenuParams { 
                        goldNeeded = amount, 
                        goldMessage = "upgrade " + this.enchantmentDef.GetInfo().name, 
                        confirmFunc=ConfirmUpgrade
                    });
                }

            }else{

                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams { 
                    title = "NOT YET", 
                    message = "You need a "+enchantmentDef.GetNextLevelInfo().requirements[0].GetText()+" to upgrade "+ this.enchantmentDef.GetInfo().name, 
                    but1Text = "OK",
                    but1Colour= Color.white
                });
            }
        }else{
            
            this.mageTowerDef.AskFinishCurrentAction(ConfirmUpgrade);
        }
    }


    /// <summary>
    /// Fills the level label, the description, the component slots and the confirm button from the
    /// enchantment's next level. For example, displayLevel 2 shows "Level 2 -&gt; Level 3".
    /// </summary>
    public virtual void RefreshDisplay() {
		levelLabel.text=	"Level "+ enchantmentDef.displayLevel + " -> Level " + (enchantmentDef.displayLevel + 1);
        levelLabel.Commit();

        Debug.Log("----level:"+enchantmentDef.level);
        Debug.Log("---enchantmentDef.GetNextLevelInfo().description:"+enchantmentDef.GetNextLevelInfo().description);
        Debug.Log("---enchantmentDef.GetNextLevelInfo().costs:"+enchantmentDef.GetNextLevelInfo().costs.Count);
        Debug.Log("---enchantmentDef.GetNextLevelInfo().enchantCosts:"+enchantmentDef.GetNextLevelInfo().enchantCosts.Count);

        // The gold amount is taken here for the button rather than shown as a slot.
        int goldCost =enchantmentDef.GetNextLevelInfo().costs.Find(costObj=> costObj.type==Cost.Type.Gold).amount;

        descriptionLabel.text=enchantmentDef.GetNextLevelInfo().description;
        descriptionLabel.Commit();


        // Converts every non-gold cost into an ItemDef so the slot row can draw it. Gold is left
        // out because the button shows it.
        List<ItemDef> itemList = new List<ItemDef>();
        this.enchantmentDef.GetNextLevelInfo().costs.ForEach(cost=>{

            switch(cost.type) {
            case Cost.Type.Item:
                    itemList.Add(new ItemDef{itemId = cost.targetId, amount=cost.amount});
                    break;
            case Cost.Type.Unit:
                    // A Unit cost is shown as the item that UnitInfo.GetItem returns for its
                    // targetType, with targetId + 1 stored in the damage field.
                    itemList.Add(new ItemDef{itemId = UnitInfo.GetItem(cost.targetType), amount=cost.amount,damage=cost.targetId+1});
                    break;
            case Cost.Type.Gold:
                    break;
            case Cost.Type.Crystal:
                    // A Crystal cost is shown as a fixed item id, with the cost amount as its
                    // count.
                    itemList.Add(new ItemDef{itemId = 101, amount=cost.amount});
                    break;
            }
        });

        this.conditionItemSlots.Init( itemList, ItemDefMenu.Mode.INFO, null,true);



        // otherCost leaves out gold, so the flag passed to the button reflects only the non-gold
        // components. Gold is handled by goldCost.
        List<Cost> otherCost= nextLevelInfo.costs.FindAll(obj => obj.type != Cost.Type.Gold);

        bool hasCosts= Cost.HasCosts(ClientManager.client.userData, otherCost);
        Debug.Log("---nextLevelInfo.time:"+nextLevelInfo.time);
        // The button receives its caption, the gold cost, the upgrade time formatted and
        // upper-cased, and whether the non-gold costs are held.
        confirmUpgradeButton.Refresh("Upgrade", goldCost,IntExtensions.FormatTimeLeft(nextLevelInfo.time).ToUpper(), hasCosts);

    }
}
