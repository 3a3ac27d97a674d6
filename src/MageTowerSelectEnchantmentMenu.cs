/*
 * Lets the player pick one enchantment from a list of candidates, or remove the existing one, and
 * hands the result back through the caller's close callback. ProcessOpen stores the params and
 * builds a row of clickable icons centred on iconCentreLocation. Clicking an icon runs
 * TryEnchantment, which checks item ingredients and then gold before accepting. An accepted choice
 * or the remove button sets isCallCustom and closes the window, and FinaliseDestroy then passes
 * selectedEnchantmentDef to customCloseFunc, where null means remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MageTowerSelectEnchantmentMenu : Window2 {

	public InputElement backButton;
	public InputElement removeButton;
	public GameObject iconPrefab;
	public Transform iconCentreLocation;
	public GameObject existingEnchantment;
	public EnchantmentIcon existingEnchantmentIcon;
	public tk2dTextMesh emptyLabel;

	private List<EnchantmentIconFull> enchantmentIcons;
	private MageTowerSelectEnchantmentMenuParams param;
	/// <summary>
	/// Set only by the remove button or by an accepted enchantment; closing with the back button
	/// leaves it false, so FinaliseDestroy skips the callback.
	/// </summary>
	private bool isCallCustom = false;
	/// <summary>
	/// Stays null when the remove button closes the window, which is how the callback tells a
	/// removal from a selection.
	/// </summary>
	private EnchantmentDef selectedEnchantmentDef = null;

	protected override void Enable() {
		backButton.inputAction += HandleinputAction;
		removeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		backButton.inputAction -= HandleinputAction;
		removeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Background clicks also arrive here but match neither branch, so they leave the window open.
	/// </summary>
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action != InputElement.InputAction.CLICK){
			return;
		}
		if(element == this.backButton) {
			CloseSelf();
		}else if(element == this.removeButton) {
			isCallCustom = true;
			CloseSelf();
		}
	}
	
	private void RefreshDisplay() {
		if(param.existingEnchantment == null) {
			existingEnchantment.SetActive(false);
		}else {
			existingEnchantment.SetActive(true);
			existingEnchantmentIcon.Init(param.existingEnchantment, EnchantmentIcon.Mode.INSTANCE);
		}

		// The row is centred: with 3 candidates x starts at -(3-1)*18 = -36, and the icons land at
		// -36, 0 and 36. The anonymous delegate captures pos, so the increment made inside it
		// carries over from one icon to the next.
		Vector3 pos = Vector3.zero;
		float gapX = 36f;
		pos.x -= (param.potentialEnchantmentsList.Count - 1) * (gapX/2f);
		enchantmentIcons = new List<EnchantmentIconFull>();
		this.emptyLabel.gameObject.SetActive(param.potentialEnchantmentsList.Count == 0);
		param.potentialEnchantmentsList.ForEach(delegate (EnchantmentDef enchantmentDef) {
			GameObject g = Instantiate(this.iconPrefab) as GameObject;
			g.transform.parent = this.iconCentreLocation;
			g.transform.localPosition = pos;
			g.transform.localScale = Vector3.one;
			pos.x += gapX;
			EnchantmentIconFull enchantmentIconFull = g.GetComponent<EnchantmentIconFull>();
			enchantmentIconFull.Init(enchantmentDef);
			enchantmentIconFull.inputElement.inputAction += HandleIconInputAction;
			// GetComponentsInChildren(true) includes the root and inactive children, so every part
			// of the icon takes the window's layer, which Unity cameras and raycasts filter by.
			foreach(Transform t in g.GetComponentsInChildren<Transform>(true)) {
				t.gameObject.layer = this.gameObject.layer;
			}
			enchantmentIcons.Add(enchantmentIconFull);
		});
	}

	private void HandleIconInputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action == InputElement.InputAction.CLICK){
			// Maps the clicked InputElement back to its icon; the list holds the icons built by
			// the latest RefreshDisplay.
			EnchantmentIconFull iconFull = this.enchantmentIcons.Find(delegate (EnchantmentIconFull obj) {
				return obj.inputElement == element;
			});
			TryEnchantment(iconFull.enchantmentDef);
		}
	}

	private void TryEnchantment(EnchantmentDef enchantmentDef) {
		EnchantmentLevel enchantLevel = enchantmentDef.GetLevelInfo();
		Cost goldCost = enchantLevel.enchantCosts.Find( delegate(Cost obj) {
			return obj.type == Cost.Type.Gold;
		});
		List<Cost> itemCosts = enchantLevel.enchantCosts.FindAll( delegate(Cost obj) {
			return obj.type == Cost.Type.Item;
		});
		// Ingredients are checked before gold, so a player missing both sees only the ingredients
		// alert.
		if(!Cost.HasCosts(ClientManager.client.userData, itemCosts)) {
			AlertMenuParams aParams = new AlertMenuParams();
			aParams.title = "D'OH!";
			aParams.message = "You don't have all the ingredients needed to apply this enchantment!";
			aParams.but1Text = "OK";
			aParams.but1Colour = Color.white;
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(aParams);	
		}else {
			if(!ClientManager.client.userData.resources.gold.CanSpend(goldCost.amount)) {

				// The shortfall shown to the player: for example, a 500 gold cost with 320 held
				// gives 180.
				int goldNeeded = goldCost.amount - ClientManager.client.userData.resources.gold.GetAmount();
				NotEnoughGoldMenuParams notGoldParam = new NotEnoughGoldMenuParams();
				notGoldParam.goldNeeded = goldNeeded;
				notGoldParam.goldMessage = "apply the " + enchantmentDef.GetInfo().name + " enchantment";
				// Confirming reruns the whole check, so the ingredients are tested again after
				// gold is obtained.
				notGoldParam.confirmFunc = delegate () {
					this.TryEnchantment(enchantmentDef);
				};
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(notGoldParam);
			}else {
				// Nothing is spent here; the choice reaches the caller only through
				// FinaliseDestroy once the window closes.
				this.isCallCustom = true;
				this.selectedEnchantmentDef = enchantmentDef;
				CloseSelf();
			}
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		// The params must be a MageTowerSelectEnchantmentMenuParams, because RefreshDisplay reads
		// them without a null check.
		param = parameters as MageTowerSelectEnchantmentMenuParams;
		RefreshDisplay();
		this.OnOpenComplete();
		yield break;
	}

	public override void FinaliseDestroy () {
		if(isCallCustom && param.customCloseFunc != null){
			param.customCloseFunc(selectedEnchantmentDef);
		};
		base.FinaliseDestroy ();
	}

}
