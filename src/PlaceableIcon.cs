/*
 * Shows one placeable slot and handles clicks on it. Init stores id, mode, definition and
 * candidate list, applies scale and calls Refresh, which shows the item texture with amount and
 * level badges, or an add-unit sprite when the definition is null. In EDIT mode a click raises
 * OnSelected and then opens the unit edit overlay, whose close callback re-raises its result
 * through OnUpdated; in VIEW mode a click opens an info overlay; other modes ignore clicks.
 */
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;
using System;

public class PlaceableIcon : UnityEngine.MonoBehaviour
{
    public InputElement inputElement;

    public GeekSprite background;
    public UnityEngine.MeshRenderer itemIcon;

    public UnityEngine.GameObject amountInfo;
    public GeekSprite amountBGFill;
    public tk2dTextMesh amountLabel;

    public UnityEngine.GameObject levelInfo;
    public tk2dTextMesh levelLabel;

	/// <summary>
	/// OnSelected fires before the edit overlay opens, letting a listener note which icon the later
	/// OnUpdated belongs to.
	/// </summary>
	public event Action<PlaceableIcon> OnSelected;
	public event Action<PlaceableDef> OnUpdated;

    public int id { get; private set; }
    public PlaceableDef placeableDef { get; private set; }
    public PlaceableIcon.Mode mode { get; private set; }
    List<PlaceableDef> potentialPlaceableList;

    public enum Mode
    {
        VIEW,
        PLACE,
        EDIT,
        DESTROYED,
        ICON
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable means an inactive icon gets no input
    /// events.
    /// </summary>
    void OnEnable()
    {
        inputElement.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        inputElement.inputAction -= HandleinputAction;
    }

    void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.Release && input.IsConsideredClick() && element == inputElement)
        {
            if (mode == PlaceableIcon.Mode.EDIT)
            {
	            if(OnSelected != null){
					OnSelected(this);
				}

				WindowManager2.GetInstance().OpenWindowOverlay<DefenceEditUnitsMenu>(new DefenceEditUnitsMenuParams()
				{
					 customCloseFunc = this.OnCloseOverlay,
					 potentialPlaceablesList = this.potentialPlaceableList,
					 existingPlaceable = this.placeableDef
				});
            }
            else if (mode == PlaceableIcon.Mode.VIEW)
            {
				// VIEW mode reads placeableDef directly, so it expects a non-null definition.
				int h = placeableDef.level;
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<PlaceableInfoMenu>(new PlaceableInfoMenuParams()
				{ 
				    placeableInfo = placeableDef.GetInfo(), 
					mode = PlaceableInfoMenu.Mode.INFO,
					level = h
				});
            }


        }
    }

    public void Init(int id, PlaceableIcon.Mode mode, PlaceableDef placeableDef)
    {
        Init(id, mode, placeableDef, null, 1f);
    }

    public void Init(int id, PlaceableIcon.Mode mode, PlaceableDef placeableDef, List<PlaceableDef> potentialPlaceableList)
    {
        Init(id, mode, placeableDef, potentialPlaceableList, 1f);
    }

    /// <summary>
    /// Scale multiplies the current scales, so repeated Init calls compound: two calls with 0.5
    /// leave a quarter.
    /// </summary>
    public void Init(int id, PlaceableIcon.Mode mode, PlaceableDef placeableDef, List<PlaceableDef> potentialPlaceableList, float scale)
    {
        this.id = id;
        this.placeableDef = placeableDef;
        this.mode = mode;
        this.potentialPlaceableList = potentialPlaceableList;
		background.config.scale *= scale;
		itemIcon.transform.localScale *= scale;
        Refresh();
    }

    void OnCloseOverlay(PlaceableDef placeableDef)
    {
		if(OnUpdated != null){
			OnUpdated(placeableDef);
		}
	}

    public void Refresh()
    {
        amountInfo.SetActive(false);
        levelInfo.SetActive(false);

        if (placeableDef != null)
        {
            background.gameObject.SetActive(placeableDef.IsUnit());
            itemIcon.gameObject.SetActive(true);

            itemIcon.material.mainTexture = UnityEngine.Resources.Load(Client.Data.Codex.PlaceableInfo.GetIconSprite(placeableDef.type)) as UnityEngine.Texture2D;

            // The amount badge shows only for a positive amount; DESTROYED mode tints its fill
            // red.
            if (placeableDef.amount > 0)
            {
                amountInfo.SetActive(true);
                amountLabel.text = placeableDef.amount.ToString();
                amountLabel.Commit();

                if (mode == Mode.DESTROYED)
                {
                    amountBGFill.config.color = UnityEngine.Color.red;
                    amountBGFill.RegenerateMesh();
                }
            }
            
						     
			// Level shows in EDIT mode, or in VIEW mode when isShowLevel is set, and only for
			// level -1 or above.
			if (mode == Mode.EDIT || (mode == Mode.VIEW && placeableDef.isShowLevel)){
	            if (placeableDef.level >= -1){
	                levelInfo.SetActive(true);
	                levelLabel.text = placeableDef.displayLevel.ToString();
	                levelLabel.Commit();
	            }
			}
        }
        else
        {
            // A null definition is an empty slot: the item texture is hidden and the add-unit
            // sprite shown.
            itemIcon.gameObject.SetActive(false);
            background.gameObject.SetActive(true);
            background.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_add_unit"));
        }
    }
}
