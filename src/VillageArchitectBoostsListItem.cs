/*
 * One row in the architect's boost list, showing the boost's name, its level and a two-line
 * status. The status depends on whether the boost is locked, being upgraded, ready to upgrade,
 * waiting on a building level, or at its last level. Init stores the boost, sets up the icon and
 * calls Refresh; Refresh can be called again to re-read the architect's state. The row has no
 * input handling of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;
using Client;

public class VillageArchitectBoostsListItem : MonoBehaviour
{
	public GeekSprite				bgLeft;												// our nice background
	public GeekSprite				bgMid;												// our nice background
	public GeekSprite				bgRight;											// our nice background
		
	public BoostDef					boostDef;

	public tk2dTextMesh				titleLabel;											// the title label
	public tk2dTextMesh				levelLabel;
	public tk2dTextMesh				reqLabel1;
	public tk2dTextMesh				reqLabel2;
	
	public BoostIcon				boostIcon;											// the user info
	
	/// <summary>
	/// Recomputed from the architect queue on every Refresh.
	/// </summary>
	private bool					isUpgrading = false;
	
	public void Init(BoostDef boostDef)
	{
		this.boostDef = boostDef;
		
		boostIcon.Init(0, boostDef, BoostIcon.Mode.VIEW);
		
		Refresh();
	}
	
	public void Refresh()
	{
		//var
		BoostInfo boostInfo = boostDef.GetInfo();
		
		titleLabel.text = boostInfo.name.ToUpper();
		titleLabel.Commit();

		levelLabel.text = "LEVEL " + boostDef.displayLevel;
		levelLabel.Commit();
		
		// Cleared first, so a boost at its last level leaves both status lines blank.
		reqLabel1.text = string.Empty;
		reqLabel2.text = string.Empty;
		
		bool isVisible = false;
		bool isUnlocked = boostDef.IsUnlocked();

		ArchitectDef architect = ClientManager.client.userData.village.GetArchitect();
		isUpgrading = false;
		
		if (isUnlocked)
		{
			// Only the head of the architect queue is checked, so a boost waiting further back in
			// the queue is not shown as upgrading.
			if (architect.queue.Count > 0 && 
				architect.queue[0].type == ArchitectQueueItemDef.Type.UpgradeBoost && 
				(architect.queue[0] as ArchitectQueueItemUpgradeBoostDef).boostId == boostDef.boostId)	//are we upgrading...?
			{
				isUpgrading = true;
			}
			
			levelLabel.gameObject.SetActive(true);
			
			if (isUpgrading)
			{
				reqLabel1.text = "Currently";
				reqLabel2.text = "UPGRADING!";
			}
			else if (boostDef.HasNextLevel())
			{
				// Only the BuildingLevel-type requirement of the next level decides between
				// "Available!" and "Upgrade at".
				Requirement upgradeReq = boostDef.GetNextLevelInfo().requirements.Find(obj => obj.type == Requirement.Type.BuildingLevel);
				if (Requirement.CheckRequirement(ClientManager.client.userData, upgradeReq))
				{
					reqLabel1.text = "Upgrade";
					reqLabel2.text = "Available!";					
				}
				else
				{
					reqLabel1.text = "Upgrade at";
					reqLabel2.text = upgradeReq.GetText2().ToUpper();
				}
			}
			else	//fully upgraded
			{
				
			}
						
			bgLeft.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
			bgMid.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
			bgRight.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
		}
		else //locked
		{
			levelLabel.gameObject.SetActive(false);
			
			// A locked boost shows the first requirement of its current level, or nothing when
			// there is none.
			List <Requirement> requirements = boostDef.GetLevelInfo().requirements;
			
			if (requirements.Count > 0)
			{
				reqLabel1.text = "Unlocks at";
				reqLabel2.text = requirements[0].GetText2().ToUpper();
			}
			else
			{
				reqLabel1.text = string.Empty;
				reqLabel2.text = string.Empty;
			}
			
			bgLeft.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
			bgMid.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
			bgRight.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
		}	
		
		reqLabel1.Commit();	
		reqLabel2.Commit();
		
		// Regenerated so the background colours chosen above take effect.
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
	}
}
