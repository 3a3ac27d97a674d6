/*
 * Runs a cannon defence that holds one boulder at a launch point in its model and fires it at the
 * current target. ApplyLevel sets the damage, the boulder prefab name and the attack trigger size,
 * then RefreshModel finds the animator and launch point. Setting the "isFiring" animator bool
 * starts firing, and the animation calls FireProjectile and CreateProjectile through
 * BoulderCannonAnim. In the editor, boulders come from and go back to the Spawner2 pool; in the
 * game, they are made with Instantiate and removed with Destroy.
 */
using System.Collections.Generic;
using System;
using Client.Data.Codex;
using UnityEngine;

public class BoulderCannon : Attacker
{
	public Transform launchPosition;
	public GameObject projectile;
	public float interval = 4f;
	private Animator anim;
	public AttackTrigger attackTrigger;
	
	private Boulder boulder;
	
	private float attackDamage;
	
	public Material mainMaterial;
	
	private string boulderName;
	
	/// <summary>
	/// Adds a boulder prefab and its strike effect to the spawner cache, so boulderName must
	/// already be set by ApplyLevel.
	/// </summary>
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();
		GameObject tempBoulder = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/" + boulderName));
		Spawner2.spawner.AddToCache(tempBoulder, 2);
		Spawner2.spawner.AddToCache(tempBoulder.GetComponent<Boulder>().strikeEffect, 2, true);
	}
	
	public override void ActivateForGame() 
	{
		base.ActivateForGame();
		
		attackTrigger.gameObject.SetActive(true);
		
		CreateProjectile();
	}
	
	public override void ActivateForEditor() 
	{
		base.ActivateForEditor();
	}
	
	public override void DeactivateForEditor() 
	{
		base.DeactivateForEditor();
		
		// Only a boulder still held at the launch point is removed here; a fired boulder was
		// released when boulder was set to null.
		if (boulder != null) {
			if (viewMode == Attackable.ViewMode.EDITOR) {
				Spawner2.Destroy2(boulder.gameObject);
			} else {
				GameObject.Destroy(boulder.gameObject);
			}
		}
	}
	
	public override void SetHexEntity(HexEntity hexEntity) 
	{
		base.SetHexEntity(hexEntity);
		
		// Picks "BoulderCannon_Corrupted" for a corrupted team and "BoulderCannon" otherwise.
		mainMaterial.SetTexture("_MainTex", Resources.Load("BoulderCannon" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}
	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();

		// Damage and range use the boosted copy of the stats, so boosts and proximity bonuses
		// count toward them.
		List<GenericStat> stats = GenericStat.DuplicateAndApplyBoosts(level.stats, ((PlaceableDef)def).boosts, ((PlaceableDef)def).proximityBonus);

		GenericStat attackDamageStat = stats.Find(obj => obj.type == GenericStat.Type.AttackDamage);
		attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();

		// The prefab comes from the unboosted Weapon stat, truncated to an int: 2.7 gives
		// "Boulder2".
		GenericStat boulderStat = level.stats.Find(obj => obj.type == GenericStat.Type.Weapon);
		boulderName = "Boulder" + (int)boulderStat.amount1;

        GenericStat attackRangeStat = stats.Find(obj => obj.type == GenericStat.Type.AttackRange);
        float attackRange = attackRangeStat.amount1 + attackRangeStat.GetExtra();
        // The trigger is scaled evenly by range: base 10 plus extra 2 gives a scale of (12, 12,
        // 12).
        attackTrigger.transform.localScale = Vector3.one * attackRange;
		
		RefreshModel();
	}
	
	public override void RefreshModel()
	{
		base.RefreshModel();
		
		// anim is set only here, which is why StopAttack checks it for null.
		anim = currentModel.GetComponent<Animator>();
		
		launchPosition = currentModel.GetComponentInChildren(typeof(BoulderCannonLaunch)).transform;
		
		// In editor view, a new model gets a new boulder at once; in the game, ActivateForGame and
		// the animation create it.
		if (viewMode == ViewMode.EDITOR) {
			CreateProjectile();
		}
	}
	
	public override void DoTestAction()
	{
		base.DoTestAction();
		
		anim.SetBool("isFiring", true);
	}
	
	protected override bool StartAttack(Attackable target)
	{
		bool didStart = base.StartAttack(target);
		
		if (didStart)
		{
			anim.SetBool("isFiring", true);
		}

		return didStart;
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		if (anim != null) {
			anim.SetBool("isFiring", false);
		}
	}
	
	public override void ClearUp (bool isRemoveListeners)
	{
		base.ClearUp(isRemoveListeners);
	
		if (boulder != null) 
		{
			if (viewMode == Attackable.ViewMode.EDITOR) {
				Spawner2.Destroy2(boulder.gameObject);
			}
			else
			{
				GameObject.Destroy(boulder.gameObject);
			}
			// Clearing the reference stops a later CreateProjectile from destroying an object that
			// is already gone.
			boulder = null;
		}
	}
	

	public void CreateProjectile()
	{
		// Any boulder still held is destroyed first, so the cannon never holds more than one.
		if (boulder != null) {
			if (viewMode == Attackable.ViewMode.EDITOR) {
				Spawner2.Destroy2(boulder.gameObject);
			}
			else
			{
				GameObject.Destroy(boulder.gameObject);
			}
		}
		
		if (viewMode == ViewMode.EDITOR) {
			boulder = Spawner2.SpawnByName(boulderName, launchPosition.position, Quaternion.identity).GetComponent<Boulder>();
		} else {
			boulder = ((GameObject)Instantiate(Resources.Load("Prefabs/Forest/Defences/" + boulderName))).GetComponent<Boulder>();
		}
		
		boulder.ApplyTexture(team);
		boulder.transform.parent = launchPosition;
		boulder.transform.localPosition = Vector3.zero;
		// A random roll around the local z axis gives each boulder a different look.
		boulder.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
		boulder.transform.localScale = Vector3.one * 1.25f;

		// During a test action, the boulder uses the cannon's layer, and the firing loop stops
		// after one reload.
		if (isDoingTestAction) {
			boulder.gameObject.layer = this.gameObject.layer;
			
			anim.SetBool("isFiring", false);
		}
	}
	
	public void FireProjectile()
	{
		audio.Play();
		
		// With no target, it aims 20 units straight ahead; with a target, it aims 30 units above
		// the target's position.
		Vector3 targetPos = transform.position + transform.forward * 20;
		if (currentTarget != null) {
			targetPos = currentTarget.transform.position + (Vector3.up * 30);
		}
		
		// The test path fires without checking health or whether a boulder exists.
		if (isDoingTestAction) {
			boulder.transform.parent = this.transform;
			boulder.transform.LookAt(targetPos);
			boulder.SetInfo(this, team, attackDamage, 17, viewMode == ViewMode.GAME);
			boulder.Activate();
			// This stops the boulder from colliding with the cannon's own collider when it
			// launches.
			Physics.IgnoreCollision(boulder.collider, collider);
			// Releasing the reference keeps ClearUp and CreateProjectile from destroying the
			// boulder while it is in flight.
			boulder = null;
		}
		else 
		if (health.isAlive && boulder != null)
		{
			boulder.transform.parent = this.transform;
			boulder.transform.LookAt(targetPos);
			boulder.SetInfo(this, team, attackDamage, 17, viewMode == ViewMode.GAME);
			boulder.Activate();
			Physics.IgnoreCollision(boulder.collider, collider);
			boulder = null;
		}
	}
	
	////
	//// DISCOMB
	////
	
	public override bool CheckCanBeDiscombobulated()
	{
		return true;
	}
	
	
	public override void BeDiscombobulated ()
	{
		// Firing stops before the discombobulated animation and shared effects start.
		anim.SetBool("isFiring", false);
		anim.SetBool("isDiscombob", true);
		
		this.DoDiscombulatedEffects();
	}
}
