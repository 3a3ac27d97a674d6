/*
 * Shows one enchantment slot, either a filled enchantment or an empty slot, and opens a window
 * when tapped. Init stores the definition, Mode, owning item, slot index and in-progress flag,
 * scales the sprites once, then calls Refresh. Refresh redraws the background, level and icon from
 * that state, and it is also the callback after an in-progress action is finished. A tap offers to
 * finish an in-progress action. In EDIT it opens enchantment selection for the item. Otherwise it
 * shows an empty-slot alert or a detail window.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;
using Client;

public class EnchantmentIcon : MonoBehaviour
{
    public int id {get;private set;}
    
    public EnchantmentDef enchantmentDef {get;private set;}
    
    public InputElement inputElement;

    public GeekSprite background;

    public MeshRenderer itemIcon;
    
    public GameObject levelInfo;
    public tk2dTextMesh levelLabel;
    public GeekSprite levelBackground;
    
    public GameObject timer;

    public Mode mode {get; private set;}

    /// <summary>
    /// STATIC turns off input in Refresh. EDIT needs an ItemDef, because the selection window
    /// filters by its type and writes to its enchantments.
    /// </summary>
    public enum Mode
    {
        EDIT,
        OWNED_RECIPE,
        INSTANCE,
        GENERIC,
        STATIC
    }

    void OnEnable()
    {
        inputElement.inputAction += HandleinputAction;
    }
    
    void OnDisable()
    {
        inputElement.inputAction -= HandleinputAction;
    }
    
    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        // Only a release that counts as a click on this icon is handled.
        if (action == InputElement.InputAction.UP && input.IsConsideredClick() && element == inputElement)
        {
            MageTowerDef mageTower = ClientManager.client.userData.village.GetMageTower();
            if (isInProgress)
            {
                mageTower.AskFinishCurrentAction(Refresh);
            }
            else if (mode == Mode.EDIT)
            {
                // Lists the mage tower's unlocked enchantments for the item's type, and replaces
                // each entry with the result of its Clone.
                List<EnchantmentDef> potentialEnchantmentsList = ClientManager.client.userData.village.GetMageTower().GetUnlockedEnchantmentsByItemType(itemDef.GetInfo().type);
                for (int i = 0; i < potentialEnchantmentsList.Count; i++)
                {
                    potentialEnchantmentsList[i] = potentialEnchantmentsList[i].Clone();
                }
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<MageTowerSelectEnchantmentMenu>(new MageTowerSelectEnchantmentMenuParams()
                    {
                        existingEnchantment = enchantmentDef,
                        potentialEnchantmentsList = potentialEnchantmentsList,
                        customCloseFunc = (selectedEnchantmentDef) =>
                        {
                            // A null selection removes the enchantment at slotId, but only when
                            // that index exists. For example, slotId 2 with two enchantments
                            // removes nothing.
                            if (selectedEnchantmentDef == null)
                            {
                                if (this.slotId < itemDef.enchantments.Count)
                                {
                                    itemDef.enchantments.RemoveAt(this.slotId);
                                }
                                return;
                            }
                            ClientManager.client.userData.village.GetMageTower().EnchantItem(itemDef, selectedEnchantmentDef, this.slotId);
                        }
                    });
            }
            else
            {
                if (enchantmentDef == null)
                {
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                        {
                            title = "Enchantments",
                            message = "This is an empty enchantment slot, visit your Mage to apply enchantments to this item.",
                            but1Text = "OK"
                        });
                }
                else
                {
                    // Modes other than OWNED_RECIPE and INSTANCE open the detail window as RECIPE.
                    EnchantmentDefMenu.Mode openMode = EnchantmentDefMenu.Mode.RECIPE;
                    if (mode == Mode.OWNED_RECIPE)
                    {
                        openMode = EnchantmentDefMenu.Mode.OWNED_RECIPE;
                    }
                    if (mode == Mode.INSTANCE)
                    {
                        openMode = EnchantmentDefMenu.Mode.INSTANCE;
                    }
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<EnchantmentDefMenu>(new EnchantmentDefMenuParams()
                        {
                            enchantmentDef = enchantmentDef,
                            mode = openMode
                        });
                }
            }
        }
    }
    
    /// <summary>
    /// Set only by the six-argument Init and read by the tap handler and Refresh.
    /// </summary>
    ItemDef itemDef;
    int slotId;
    bool isInProgress;

    public void Init(EnchantmentDef enchantmentDef, Mode mode)
    {
        // Chained defaults apply: no item, scale 1, slot 0 and not in progress.
        Init(enchantmentDef, mode, null);
    }
    
    public void Init(EnchantmentDef enchantmentDef, Mode mode, ItemDef itemDef)
    {
        Init(enchantmentDef, mode, itemDef, 1.0f);
    }
    
    public void Init(EnchantmentDef enchantmentDef, Mode mode, ItemDef itemDef, float scale)
    {
        Init (enchantmentDef, mode, itemDef, scale, 0, false);
    }
    
    public void Init(EnchantmentDef enchantmentDef, Mode mode, ItemDef itemDef, float scale, int slotId, bool isInProgress)
    {
        this.enchantmentDef = enchantmentDef;
        this.mode = mode;
        this.itemDef = itemDef;
        this.slotId = slotId;
        this.isInProgress = isInProgress;
        
        // Scaling multiplies the current values, so each Init call compounds it. Two calls with
        // 0.5 leave the icon at 0.25.
        background.config.scale *= scale;
        
        itemIcon.transform.localScale *= scale;

        if (levelInfo != null)
        {
            Vector3 labelPos = levelInfo.transform.localPosition;
            // Shrinking moves the level badge toward the corner by (1 - scale) × 4. A scale of 0.5
            // moves it +2 in x and -2 in y.
            labelPos.x += (1.0f - scale) * 4.0f;
            labelPos.y -= (1.0f - scale) * 4.0f;
            levelInfo.transform.localPosition = labelPos;
            levelInfo.transform.localScale *= scale;
        }

		Refresh ();
    }
    
    public void Refresh()
    {
        // An empty slot passes -1 to pick its background.
        background.SwapSprite(new GeekSpriteReference("_IconSpritesManager", EnchantmentInfo.GetIconBackground(enchantmentDef != null ? enchantmentDef.enchantmentId : -1)));
        
        if (enchantmentDef != null)
        {
            if (levelInfo != null)
            {
                levelInfo.gameObject.SetActive(true);
            }
            // The label text is set even when there is no levelInfo object.
            levelLabel.text = enchantmentDef.displayLevel.ToString();
            levelLabel.Commit();
        }
        else
        {
            if (levelInfo != null)
            {
                levelInfo.gameObject.SetActive(false);
            }
        }

        if (mode == Mode.STATIC)
        {
            // Input is never re-enabled here, so a STATIC icon stays untappable.
            inputElement.enabled = false;
        }
        
        if ((timer != null))
        {
            // The timer is shown only while an action is in progress.
            timer.SetActive(false);
            if (isInProgress)
            {
                timer.SetActive(true);
            }
        }
        
        // An empty or in-progress slot hides the icon and the level badge. This overrides the
        // badge shown above.
        if (enchantmentDef == null || isInProgress)
        {
            itemIcon.gameObject.SetActive(false);
            if (levelInfo != null)
            {
                levelInfo.gameObject.SetActive(false);
            }
        }
        else
        {
            itemIcon.gameObject.SetActive(true);
            itemIcon.material.mainTexture = Resources.Load(EnchantmentInfo.GetIconSprite(enchantmentDef.enchantmentId)) as Texture2D;

            // If the texture at the looked-up path fails to load, "icon_unknown" is used instead.
            if (itemIcon.material.mainTexture == null)
            {
                itemIcon.material.mainTexture = Resources.Load("icon_unknown") as Texture2D;
            }

            if (mode == Mode.INSTANCE || mode == Mode.OWNED_RECIPE || mode == Mode.EDIT)
            {
                // The level label and its background are shown only when levelBackground is
                // assigned.
                if (levelBackground != null)
                {
                    levelLabel.gameObject.SetActive(true);
                    levelBackground.gameObject.SetActive(true);
                    levelLabel.text = enchantmentDef.displayLevel.ToString();
                    levelLabel.Commit();
                }
            }
        }
    }
}
