/*
 * Keeps a bush untargetable and trigger-only, then releases its stored defence units one at a time
 * at an enemy. AmbushGenerateTrigger calls Release when an enemy Target enters its zone. ReleaseCo
 * spawns each queued PlaceableDef at spawnPoint, points it at that enemy, and waits three seconds
 * before the next spawn. ActivateForGame must run before Release because it fills waitingUnits.
 * Rustling is shown through the "isRustling" animator bool, which AmbushAnim's animation event
 * clears again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ambush : Attackable
{
	public Collider ignoreCollider;
	public AmbushGenerateTrigger trigger;
	public Transform spawnPoint;
	public Animator anim;
	
	public Material mainMaterial;
	
	/// <summary>
	/// Makes Release a one-shot, so later trigger entries are ignored.
	/// </summary>
	private bool hasReleased = false;
	private List<PlaceableDef> waitingUnits;

	public override void SetHexEntity(HexEntity hexEntity)
	{
		base.SetHexEntity(hexEntity);
		
		// The faction picks the texture: "AmbushBush" plus "_Corrupted" for the corrupted faction.
		mainMaterial.SetTexture("_MainTex", Resources.Load("AmbushBush" + (this.team.faction == FactionType.CORRUPTED ? "_Corrupted": String.Empty)) as Texture2D);
	}
	
	public override void ActivateForGame()
	{
		base.ActivateForGame();
			
		isTargetable = false;
		collider.isTrigger = true;
		
		// Copies the def's list, so RemoveAt in ReleaseCo leaves the def's own insideUnits
		// untouched.
		waitingUnits = new List<PlaceableDef>((def as AmbushPlaceableDef).insideUnits);
	}

	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();
	}
	
	public override void DoTestAction ()
	{
		base.DoTestAction ();
		
		anim.SetBool("isRustling", true);
	}
	
	public void TriggerFinishAnim()
	{
		anim.SetBool("isRustling", false);
	}
	
	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Target"))
		{	
			anim.SetBool("isRustling", true);
		}
	}
	
	public void Release(Attackable target)
	{
		if (!hasReleased)
		{
			hasReleased = true;
			
			StartCoroutine(ReleaseCo(target));	
		}
	}
	
	private IEnumerator ReleaseCo(Attackable target)
	{
		while(waitingUnits.Count > 0)
		{
			anim.SetBool("isRustling", true);
			
			PlaceableDef placeableDef = waitingUnits[0];
			Character unit = GameSceneManager.instance.GenerateUnit(placeableDef, true, spawnPoint.transform.position, Quaternion.identity, TeamType.DEFENCE, true, CharacterMobility.MOBILE).GetComponentInChildren<Character>();
			unit.EnableAttack();
			unit.AddTarget(null, target, AddAttackType.SIGHTED);
			
			if (ignoreCollider != null)
			{
				// Stops each spawned unit from colliding with ignoreCollider.
				Physics.IgnoreCollision(ignoreCollider, unit.collider);	
			}
			
			waitingUnits.RemoveAt(0);
			
			// After the last unit the trigger is switched off and the loop exits without a final
			// wait; for example, three units spawn at 0, 3 and 6 seconds.
			if (waitingUnits.Count == 0)
			{
				trigger.gameObject.SetActive(false);
				break;
			}
			
			yield return new WaitForSeconds(3);
		}
	}
}
