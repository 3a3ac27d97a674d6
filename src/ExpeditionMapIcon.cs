/*
 * Drives one expedition marker on the map. Init stores the expedition's info and calls Refresh,
 * which looks up the matching active expedition and decides which child icons, time label and
 * radial target to show. A click while no window is open is routed by state. A locked expedition
 * shows a requirements alert, an idle one opens the start menu, a running one opens the instance
 * menu, and a finished one is completed through either an ambush alert or the result menu. Each
 * frame, Update eases the radial fill toward the target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class ExpeditionMapIcon : MonoBehaviour
{
	public GeekSprite iconSprite;
	public InputElement inputElement;
	public ExpeditionInfo expeditionInfo;
	public ExpeditionDef expeditionDef;
	public Transform iconHolder;
	public GameObject inventoryItemIcon;
	public tk2dTextMesh timeLabel;
	public GameObject ambushedIcon;
	public GameObject addIcon;
	public GameObject completeIcon;
	public Renderer timeRadial;
	public UICurrencyText crystalCostText;

	float startAngleRad;
	/// <summary>
	/// One full turn in radians, so a fill of 1 maps to the whole circle.
	/// </summary>
	float maxAngle = (float)Math.PI * 2;
	/// <summary>
	/// Progress the radial should reach, kept at or below 1; currentRadialPercentage chases it in
	/// Update.
	/// </summary>
	float targetRadialPercentage;
	float currentRadialPercentage;
	Color radialCol = Color.green;

	InventoryItemIcon itemIcon;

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
		if(WindowManager2.GetInstance().currentWindow != null)
			return;

		if(action == InputElement.InputAction.UP && input.IsConsideredClick() && element == inputElement )
		{
            OpenInfoWindow();
		}
	}

	private void OpenInfoWindow()
	{
		// Requirements are checked first, so an expedition whose requirements are not met shows
		// only the alert, even if it is active.
		if(Requirement.HasRequirements(ClientManager.client.userData, expeditionInfo.activeRequirements))
		{
			if(expeditionDef != null)
			{
				// Finished expeditions are resolved by result type. Unfinished ones open the
				// instance menu only if they are not complete either. Every other combination does
				// nothing.
				if(expeditionDef.IsFinished())
                {
                    if (expeditionDef.result.type == ExpeditionResult.Type.Ambush)
                    {
                        WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                        {
                            title = "OH NO!",
                            message = "Your troops were ambushed by Corrupted minions and didn't return.",
                            but1Text = "OK",
                            but1Colour = Color.white
                        });
                        // The ambushed expedition is completed and the local reference is dropped
                        // in the same call that opens the alert.
                        ClientManager.client.userData.missions.CompleteExpedition(expeditionDef);
                        expeditionDef = null;
                    }
                    else if(expeditionDef.result.type == ExpeditionResult.Type.Success)
					    TryComplete(false);
				}
                else if (!expeditionDef.IsComplete())
				{
                    WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionInstanceMenu>(new ExpeditionInstanceMenuParams
				    {
					    expeditionDef = expeditionDef
				    });
				}
			}
			else
			{
				// Passing Refresh as closeFunc redraws the icon when the start menu closes, which
				// picks up a newly started expedition.
				WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionStartMenu>(new ExpeditionStartMenuParams
				{
					expeditionInfo = expeditionInfo,
					closeFunc = Refresh
				});
			}
		}
		else
		{
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "NOT YET!",
                message = "You need " + Requirement.GetDebugText(expeditionInfo.activeRequirements) + " to access " + expeditionInfo.name + "s",
                but1Text = "OK",
                but1Colour = Color.white
            });
		}
	}

    private void TryComplete(bool isIgnoreWarning)
    {
		var troopsReturned = new List<UnitIndDef>(expeditionDef.result.indTroopsReturned);

		var expeditionParams = new ExpeditionResultMenuParams { expedition = expeditionDef };
		expeditionParams.message = "Send more troops on longer quests to find better loot and dragons".ToUpper();
		expeditionParams.closeFunc = Refresh;
        // The result menu receives the expedition before CompleteExpedition runs. The reference is
        // then cleared and Refresh redraws from mission data, and closeFunc refreshes again when
        // the menu closes.
        WindowManager2.GetInstance().OpenWindowOverlay<ExpeditionResultMenu>(expeditionParams);
		
		ClientManager.client.userData.missions.CompleteExpedition(expeditionDef);
        expeditionDef = null;

        Refresh();
	}

	public void Init( ExpeditionInfo expeditionInfo )
	{
		this.expeditionInfo = expeditionInfo;
		Refresh();
	}

	public void Refresh()
	{
		// Null when no expedition with this id is active. Both radial values are then reset to 0,
		// so the fill snaps empty instead of easing down.
		expeditionDef = ClientManager.client.userData.missions.GetActiveExpeditionById(expeditionInfo.id);

		if (expeditionDef == null)
			targetRadialPercentage = currentRadialPercentage = 0;
		else
		{
			targetRadialPercentage = expeditionDef.GetPercentComplete();
			// Clamps overshoot, for example 1.3 becomes 1, so the radial never passes a full turn.
			if (targetRadialPercentage > 1)
				targetRadialPercentage = 1;
		}


		if (itemIcon != null)
		{
			Destroy(itemIcon.gameObject);
		}

		// Each refresh starts from the idle look, and the branches below switch on only what their
		// state needs.
		iconSprite.gameObject.SetActive(true);
		timeLabel.gameObject.SetActive(false);
		ambushedIcon.SetActive(false);
		crystalCostText.gameObject.SetActive(false);
		addIcon.SetActive(false);
		completeIcon.SetActive(false);

		if(expeditionDef != null)
           {
			iconSprite.gameObject.SetActive(false);

				// Below full progress, the time left and the add icon are shown. At or past it,
				// the result type picks the complete or the ambushed icon.
				if (expeditionDef.GetPercentComplete() < 1)
				{
					timeLabel.gameObject.SetActive(true);
					timeLabel.text = IntExtensions.FormatTimeLeftOneUnit(expeditionDef.GetTimeLeft());
					timeLabel.Commit();

					addIcon.SetActive(true);
				}
				else if(expeditionDef.result.type == ExpeditionResult.Type.Success)
                {
                    completeIcon.SetActive(true);
                }
                else if (expeditionDef.result.type == ExpeditionResult.Type.Ambush)
                {
                    ambushedIcon.SetActive(true);
                }
            }
		else if(Requirement.HasRequirements(ClientManager.client.userData, expeditionInfo.activeRequirements))
		{
			// With no active expedition, the base sprite is a quest icon when requirements are met
			// and a lock otherwise.
			iconSprite.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_quest"));
		}
		else
		{
			iconSprite.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_locked"));
		}

	}

	void Update()
	{
		// Closes a fraction 1/(deltaTime*2000) of the remaining gap each frame. At 60 fps that is
		// 1/33, about 3% per frame, and shorter frames take larger steps.
		currentRadialPercentage += (targetRadialPercentage - currentRadialPercentage) / (Time.deltaTime * 2000);

		// For example, with startAngleRad at 0 and a fill of 0.5, the clipping angle sent is π.
		timeRadial.material.SetFloat("_ClippingAngle", startAngleRad * 2 + currentRadialPercentage * maxAngle);
		timeRadial.material.SetColor("_Color", radialCol);
	}
}
