/*
 * Draws one item slot, with its background sprite, icon texture, amount, owned count and level
 * labels, and reacts to clicks on it. Every Init overload leads to the nine-argument Init, which
 * stores the item, mode, callbacks and scale and then calls Refresh. Refresh rebuilds all visuals
 * from those fields. Clicks arrive through inputElement, which is subscribed in OnEnable and
 * unsubscribed in OnDisable. HandleinputAction calls Open for a completed click unless Disable has
 * been called. Open then either passes an attach or carry action to the onDo callback or opens an
 * ItemDefMenu overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Codex = Client.Data.Codex;

public class InventoryItemIcon : MonoBehaviour
{
	
	public enum Mode
	{
		DEFAULT	= 0,
		ICON	= 1,
	}

	public enum ClickMode {
		INFO	= 0,
		ACTION  = 1,
	}

	public int id {
		get;
		private set;
	}

	public InputElement inputElement;
	public GeekSprite background;
	public GeekSprite innerBackground;
	public MeshRenderer itemIcon;
	public tk2dTextMesh resourceAmountLabel;
	public tk2dTextMesh amountLabel;
	public GeekSprite amountBackground;
	public tk2dTextMesh targetLabel;
	public GeekSprite targetBackground;
	public tk2dTextMesh levelLabel;
	public GeekSprite levelBackground;

	public ItemDef itemDef;
	private Mode mode;
	private ClickMode clickMode;

	private ItemDefMenu.Mode itemDefMode;
	private System.Action onCloseFunc;
	private System.Action<ItemDefMenu.Action, ItemDef> onDoFunc;
	private System.Action<List<ItemDef>> onAddItemsFunc;

	private bool isShowCurrentAmount = false;

	private Vector3 backgroundStartPos;

	//DB
	private Codex.ItemInfo itemInfo;

	private float scale = 1f;

	private bool isEnabled = true;

	private void Awake () {
		// The original background position is cached so the gold case can shift relative to it on
		// every Refresh, not relative to an already moved position.
		backgroundStartPos = background.transform.localPosition;
	}

	private void OnEnable () {
		// Paired with the removal in OnDisable, so only enabled icons receive input and the
		// handler is never added twice.
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable () {
		inputElement.inputAction -= HandleinputAction;
	}

	public void Disable () {
		Debug.Log("InvItemIcon.Disable");
		// Nothing in this class sets isEnabled back to true, so after this the icon ignores all
		// clicks.
		isEnabled = false;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (!isEnabled) {
			return;
		}

		if (action == InputElement.InputAction.UP) {
			// Only a release that the input counts as a click, and that landed on this icon's own
			// element, opens the icon.
			if (input.IsConsideredClick() && element == inputElement) {
				Open();
			}
		}
	}

	public void Open () {
		// A null item acts as an empty slot and reports ATTACH with a null item to onDoFunc, if
		// one is set.
		if (itemDef == null) {
			if (onDoFunc != null) {
				onDoFunc(ItemDefMenu.Action.ATTACH, itemDef);
			}
		} else if (itemDef.IsResource()) {
			// Resource items always open the menu, whatever the clickMode.
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams() {
				itemDef = itemDef,
				mode = itemDefMode,
				doFunc = onDoFunc,
				onAddItemsFunc = onAddItemsFunc,
				closeFunc = () => {
					if (onCloseFunc != null) {
						onCloseFunc();
					}
				}
			});
		} else {
			// Other items open the menu in INFO mode, while ACTION mode skips the menu and reports
			// CARRY straight to the callback.
			if (clickMode == ClickMode.INFO) {
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams() {
					itemDef = itemDef,
					mode = itemDefMode,
					doFunc = onDoFunc,
					onAddItemsFunc = onAddItemsFunc,
					closeFunc = () => {
						if (onCloseFunc != null) {
							onCloseFunc();
						}
					}
				});
			} else if (clickMode == ClickMode.ACTION) {
				if (onDoFunc != null) {
					onDoFunc(ItemDefMenu.Action.CARRY, itemDef);
				}
			}
		}
	}

	public void Init (ItemDef itemDef) {
		Init(Mode.DEFAULT, itemDef);
	}

	public void Init (Mode mode, ItemDef itemDef) {
		Init (mode, itemDef, ItemDefMenu.Mode.DEFAULT);
	}

	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode) {
		Init(mode, itemDef, itemDefMode, null);
	}

	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode, System.Action<ItemDefMenu.Action, ItemDef> onDo) {
		Init (mode, itemDef, itemDefMode, onDo, null, false);
	}

	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, System.Action onClose, bool isShowCurrentAmount) {
		Init(mode, itemDef, itemDefMode, onDo, onClose, isShowCurrentAmount, null);
	}
	
	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, System.Action onClose, bool isShowCurrentAmount, System.Action<List<ItemDef>> onAddItems) {
		Init(mode, itemDef, itemDefMode, onDo, onClose, isShowCurrentAmount, onAddItems, ClickMode.INFO, 1f);
	}

	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, System.Action onClose, bool isShowCurrentAmount, System.Action<List<ItemDef>> onAddItems, ClickMode clickMode) {
		Init(mode, itemDef, itemDefMode, onDo, onClose, isShowCurrentAmount, onAddItems, clickMode, 1f);
	}
	
	public void Init (Mode mode, ItemDef itemDef, ItemDefMenu.Mode itemDefMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, System.Action onClose, bool isShowCurrentAmount, System.Action<List<ItemDef>> onAddItems, ClickMode clickMode, float scale) {
		this.itemDef			= itemDef;
		// itemInfo is only replaced for a non-null item, so a null item leaves the earlier value
		// in place.
		if (itemDef != null) {
			this.itemInfo 		= itemDef.GetInfo();
		}
		this.mode				= mode;
		this.itemDefMode		= itemDefMode;
		this.onCloseFunc		= onClose;
		this.onDoFunc			= onDo;
		this.isShowCurrentAmount = isShowCurrentAmount;
		this.onAddItemsFunc		= onAddItems;
		this.clickMode			= clickMode;
		this.scale				= scale;
		Refresh();
	}

	public void Refresh () {
		// Refresh first hides the optional overlays and later turns back on only those that apply,
		// with null checks because some prefabs leave these fields unassigned.
		if (resourceAmountLabel != null) {
			resourceAmountLabel.gameObject.SetActive(false);
		}
		if (innerBackground != null) {
			innerBackground.gameObject.SetActive(false);
		}
		if (levelLabel != null) {
			levelLabel.gameObject.SetActive(false);
		}
		if (levelBackground != null) {
			levelBackground.gameObject.SetActive(false);
		}
		if (itemDef != null) {
			string	backgroundName	= "icon_slot";
			// Item ids 100–105 and 107 get a fixed background sprite and sprite scale, while other
			// items use their own background name or none at all.
			switch (itemDef.itemId) {
				case 100: {
					backgroundName	= "icon_gold";
					// Gold gets a larger sprite and is moved down 1.3 from the cached start
					// position.
					background.config.scale = 76f;
					Vector3 newPos = backgroundStartPos;
					newPos.y -= 1.3f;
					background.transform.localPosition = newPos;
					break;
				}
				case 101:
					backgroundName	= "icon_crystal";
					background.config.scale = 64f;
					break;
				case 107:
					backgroundName	= "icon_arcliteshard";
					background.config.scale = 64f;
					break;
				case 102: 
					backgroundName	= "icon_xp";
					background.config.scale = 54f;
					break;
				case 103:
					backgroundName	= "icon_mine_xp";
					background.config.scale = 54f;
					break;
				case 104:
					backgroundName	= "icon_mine_rank";
					background.config.scale = 54f;
					break;
				case 105:
					backgroundName	= "icon_credit";
					background.config.scale = 54f;
					break;	
				default: {
					if (itemDef.IsConsumableDefence()) {
						// An empty background name hides the background object further down
						// instead of swapping its sprite.
						backgroundName = string.Empty;
					} else{

						backgroundName	= itemDef.GetIconBackground();
					}
					break;
				}
			}
			if (backgroundName == string.Empty) {
				background.gameObject.SetActive(false);
			} else {
				background.SwapSprite(new GeekSpriteReference("_IconSpritesManager", backgroundName));
			}
			
			// Resources show their amount on resourceAmountLabel. Other items use amountLabel only
			// when the amount is above one or isShowCurrentAmount is set, e.g. an amount of 1
			// without the flag stays hidden.
			if (itemDef.IsResource() || itemDef.IsExternalResource()) {
				if (amountLabel != null) {
					amountLabel.gameObject.SetActive(false);
					amountBackground.gameObject.SetActive(false);
				}
				if (resourceAmountLabel != null) {
					resourceAmountLabel.gameObject.SetActive(true);
					resourceAmountLabel.text = itemDef.amount.ToString();
					resourceAmountLabel.Commit();
				}
			} else {
				if (amountLabel != null) {
					if (itemDef.amount > 1 || isShowCurrentAmount) {
						amountLabel.gameObject.SetActive(true);
						amountBackground.gameObject.SetActive(true);
						amountLabel.text = itemDef.amount.ToString();
						amountLabel.Commit();
					} else {
						amountLabel.gameObject.SetActive(false);
						amountBackground.gameObject.SetActive(false);
					}
				}
			}

			// Owned count: units come from the training camp troop count, resources from
			// GetResourceAmount, and everything else from the inventory. Resources and camp-less
			// units leave inventoryExistCheck false, so their target label and background are
			// hidden.
			if (isShowCurrentAmount) {
				int amount = 0;
				bool inventoryExistCheck = false;
				if (itemDef.IsUnit()) {
					if (Client.ClientManager.client.userData.village.GetTrainingCamp() != null) {
						amount = Client.ClientManager.client.userData.village.GetTrainingCamp().GetAmountOfTroops(Codex.UnitInfo.GetUnitByItemId(itemDef.itemId));
						inventoryExistCheck = true;
					} 
				} else if (itemDef.IsResource()) {
					amount = ItemDef.GetResourceAmount(itemDef.itemId);
				} else {
					amount = Client.ClientManager.client.userData.inventory.GetAmountOfItem(itemDef.itemId);
					inventoryExistCheck = true;
				} if (amount > 0 && inventoryExistCheck) {
					// The text is written here, but this branch does not change whether the label
					// is active.
					targetLabel.text = amount.ToString ();
					targetLabel.Commit ();
				} else {
					if (targetLabel != null) {
						targetLabel.gameObject.SetActive (false);
					}
					if (targetBackground != null) {
						targetBackground.gameObject.SetActive (false);
					}
				}
			} else {
				if (targetLabel != null) {
					targetLabel.gameObject.SetActive(false);
				}
				if (targetBackground != null) {
					targetBackground.gameObject.SetActive(false);
				}
			}
			
			if (mode == Mode.ICON) {
				// ICON mode is display-only: the collider is turned off, so no clicks arrive, and
				// the amount overlay is hidden.
				inputElement.collider.enabled = false;
				if (amountLabel != null) {
					amountLabel.gameObject.SetActive(false);
				}
				if (amountBackground != null) {
					amountBackground.gameObject.SetActive(false);
				}
			}
			
			string iconTexName	= "icon_unknown";
			// Blueprints take their icon from the boost, enchantment or item codex by the
			// blueprint's itemId, and other items ask ItemInfo directly.
			if (itemDef.IsBlueprint()) {
				Codex.BlueprintInfo blueprintInfo = itemDef.GetInfo() as Codex.BlueprintInfo;
				switch (blueprintInfo.type) {
					case Codex.BlueprintInfo.Type.Boost:
						iconTexName = Codex.BoostInfo.GetIconSprite(blueprintInfo.itemId);
						break;
					case Codex.BlueprintInfo.Type.Enchantment:
						iconTexName	= Codex.EnchantmentInfo.GetIconSprite(blueprintInfo.itemId);
						break;
					default:
						iconTexName	= Codex.ItemInfo.GetIconSprite(blueprintInfo.itemId);
						break;
				}
			} else {
				iconTexName			= Codex.ItemInfo.GetIconSprite(itemDef);
			}
			// An empty icon name hides the icon, and a name with no matching texture in Resources
			// falls back to "icon_unknown".
			if (iconTexName.Length == 0) {
				itemIcon.gameObject.SetActive(false);
			} else {
				itemIcon.material.mainTexture = Resources.Load(iconTexName) as Texture2D;
				if (itemIcon.material.mainTexture == null) {
					itemIcon.material.mainTexture = Resources.Load("icon_unknown") as Texture2D;
				}
			}

			// Units and consumable defences with damage of 0 or more show a level. For the two
			// individual unit ids, damage is used as a troop id to look up that troop's
			// displayLevel, and otherwise the level is damage+1, e.g. damage 0 shows "1".
			if (itemDef.IsUnit() || itemDef.IsConsumableDefence()) {
				if (levelLabel != null && itemDef.damage >= 0) {
					levelLabel.gameObject.SetActive(true);
					levelBackground.gameObject.SetActive(true);
					if (itemDef.itemId == Codex.ItemIDs.UNIT_IND) {
						levelLabel.text = Client.ClientManager.client.userData.village.GetTrainingCamp().GetTroopById((int)itemDef.damage).displayLevel.ToString();
					} else if (itemDef.itemId == Codex.ItemIDs.UNIT_IND_EXPEDITION) {
						levelLabel.text = Client.ClientManager.client.userData.missions.FindTroopById((int)itemDef.damage).displayLevel.ToString();
					} else {
						levelLabel.text = ((int)itemDef.damage + 1).ToString();
					}
					levelLabel.Commit();
				}
			}
		} else if (itemDefMode == ItemDefMenu.Mode.ATTACH) {
			amountLabel.gameObject.SetActive(false);
			amountBackground.gameObject.SetActive(false);

			if (targetLabel != null) {
				targetLabel.gameObject.SetActive(false);
			}
			if (targetBackground != null) {
				targetBackground.gameObject.SetActive(false);
			}
			if (levelLabel != null) {
				levelLabel.gameObject.SetActive(false);
			}
			if (levelBackground != null) {
				levelBackground.gameObject.SetActive(false);
			}
			background.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_add_unit"));
			itemIcon.gameObject.SetActive(false);
		}

		// The scale is applied by multiplying the current sprite scale and icon transform scale,
		// so each Refresh multiplies onto whatever size the previous one left.
		background.config.scale *= scale;
		itemIcon.transform.localScale *= scale;
	}
}
