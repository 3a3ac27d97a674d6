/*
 * Runs an arrow turret that stays hidden, emerges on its first attack, turns toward its target and
 * fires arrows held at a launch point. Animation events relayed by ArrowTurretAnim drive the
 * cycle: CreateProjectile loads an arrow on launchPosition, FireProjectile detaches and launches
 * it, and TriggerFinishEmerge ends the rise. ApplyLevel reads the weapon, damage, range and rate
 * stats and then calls RefreshModel, which rebinds anim, mainBody and launchPosition to the
 * current model. attackArrowModel is set only in ApplyLevel. The arrow field holds at most one
 * loaded arrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

public class ArrowTurret : Attacker
{
	public Transform launchPosition;
	private Animator anim;
	public GameObject base1;
	public GameObject base2;
	public GameObject base3;
	
	private Arrow arrow;
	private GameObject mainBody;
	public AttackTrigger attackTrigger;
	
	private Transform previousParent;
	
	protected float lookDamp = 5.0f;
	/// <summary>
	/// Update stops turning the body until this time; FireProjectile sets it half a second ahead.
	/// </summary>
	private float lockRotationTime = 0f;
	private bool isLockedOn = false;
	
	private string attackArrowModel = String.Empty;
	private float attackDamage = 0f;
	private float attackRate = 1f;
	public Material mainMaterial;

	private bool isDiscombob = false;
	
	/// <summary>
	/// Starts true, so Update does nothing until StartAttack first plays the emerge animation.
	/// </summary>
	private bool isHidden = true;
	
	protected override void Awake()
	{
		base.Awake();

		DisableAttack();
	}
	
	private void DisableAttack()
	{
	}
	
	
	
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();

		// Instantiates one arrow of the current model and adds it to Spawner2's cache.
		GameObject arrow = Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/" + attackArrowModel)) as GameObject;
		Spawner2.spawner.AddToCache(arrow, 4);
	}
	
	public override void ActivateForGame()
	{
		base.ActivateForGame();
		
		attackTrigger.gameObject.SetActive(true);
		
		// Loads the first arrow at once; isGap 0 skips the wait.
		CreateProjectile(0);
	}
	
	public override void ActivateForEditor ()
	{
		base.ActivateForEditor ();
		
		anim.SetBool("isIdle", true);
		anim.SetFloat("angle", 0.4f);
	}
	
	public override void DeactivateForEditor ()
	{
		base.DeactivateForEditor ();
		if (arrow != null)
		{
			// Arrows in editor view come from Spawner2, so they go back through Spawner2.Destroy2;
			// in game view they were instantiated directly.
			if (viewMode == Attackable.ViewMode.EDITOR)
			{
				Spawner2.Destroy2(arrow.gameObject);
			}
			else
			{
				Destroy(arrow.gameObject);
			}
		}
	}
	
	protected override bool StartAttack (Attackable target)
	{
		bool result = base.StartAttack (target);
		if (result == true)
		{
			// Only the first successful attack plays the coming-up animation and unhides the
			// turret.
			if (isHidden )
			{
				anim.SetBool("isComingUp", true);
				anim.SetBool("isIdle", true);
				isHidden = false;
			}
			anim.SetBool("isFiring", true);
		}
		
		return result;
	}
	
	protected override void StopAttack ()
	{
		base.StopAttack ();
		
		if (anim != null)
		{
			anim.SetBool("isFiring", false);
		}
	}
	
	public void TriggerFinishEmerge()
	{
		anim.SetBool("isComingUp", false);
	}
	
	public override void SetHexEntity (HexEntity hexEntity)
	{
		base.SetHexEntity(hexEntity);
		string preFix = this.team.faction == FactionType.CORRUPTED ? "_Corrupted": String.Empty; 
		
		mainMaterial.SetTexture("_MainTex", Resources.Load("ArrowTurret" + preFix) as Texture2D);
	}

	protected override void ApplyLevel ()
	{
		base.ApplyLevel ();
		
		List<GenericStat> appliedStats = GenericStat.DuplicateAndApplyBoosts(level.stats, (def as PlaceableDef).boosts,(def as PlaceableDef).proximityBonus);
		// The weapon stat comes from the unboosted level.stats, and its amount1 cast to int picks
		// the prefab; for example, 2 gives "TurretArrow2".
		this.attackArrowModel = "TurretArrow" + (int)level.stats.Find(obj => obj.type == GenericStat.Type.Weapon).amount1;
		GenericStat attackDamageStat = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackDamage);
		attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();
		
		GenericStat attackRange = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackRange);
		// The trigger scale equals the boosted range; for example, amount1 6 plus extra 1 gives a
		// scale of 7.
		attackTrigger.transform.localScale = Vector3.one * (attackRange.amount1 + attackRange.GetExtra());
		RefreshModel();
		
		this.attackRate = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackRate).amount1;
		// The animator speed follows the attack rate, so a rate of 2 plays fire cycles twice as
		// fast.
		anim.speed = this.attackRate;
		
	}

	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);
		
		base1.gameObject.SetActive(false);
		base2.gameObject.SetActive(false);
		base3.gameObject.SetActive(false);
	}

	public override void RefreshModel ()
	{
		base.RefreshModel ();
		
		mainBody = currentModel;
		anim = currentModel.GetComponent<Animator>();
		
		launchPosition = currentModel.GetComponentInChildren<ArrowTurretLaunch>().transform;
		
		base1.SetActive(false);
		base2.SetActive(false);
		base3.SetActive(false);
		
		// Shows only the base for entity level 0, 1 or 2; any other level shows none.
		if (hexEntity.definition.level == 0)
		{
			base1.SetActive(true);
		}else if (hexEntity.definition.level == 1)
		{
			base2.SetActive(true);
		}else if (hexEntity.definition.level == 2)
		{
			base3.SetActive(true);
		}
		
		// In editor view, loads a fresh arrow onto the new model's launch point.
		if (viewMode == Attackable.ViewMode.EDITOR)
		{
			CreateProjectile(0);
		}
	}
	
	void Update()
	{
		if (isHidden == true) 
			return;
		
		// Aims only after the post-fire lock has ended, and only when the turret is not
		// discombobulated, is alive, has a target and has a loaded arrow.
		if (lockRotationTime < Time.time && isDiscombob == false && health.isAlive == true && currentTarget != null && arrow != null)
		{
			float distance = Vector3.Distance(transform.position, currentTarget.targetPosition.position);
			float heightDiff = arrow.transform.position.y - currentTarget.targetPosition.position.y;
			// The aim blend falls with distance; for example, a distance of 7 gives 0.6 - 0.2 =
			// 0.4.
			float angleFactor = 0.6f - distance / 35;
			
			anim.SetFloat("angle", angleFactor);
			
			Vector3 targetDir = currentTarget.transform.position;
			// Flattening y keeps the turn on the horizontal plane.
			targetDir.y = mainBody.transform.position.y;
			Quaternion look = Quaternion.LookRotation(targetDir - mainBody.transform.position);
			
			mainBody.transform.rotation = Quaternion.Slerp(mainBody.transform.rotation, look, Time.deltaTime * lookDamp);
			
			float lookDiff = mainBody.transform.rotation.eulerAngles.y - look.eulerAngles.y;
			// Counts as locked on when the euler y of the body and the look rotation differ by
			// less than 3 degrees, and that restarts firing.
			isLockedOn = Mathf.Abs(lookDiff) < 3f;
			
			if (isLockedOn)
			{
				anim.SetBool("isFiring", true);
			}
		}
	}

	public  override void ClearUp(bool isRemoveListeners)
	{
		base.ClearUp(isRemoveListeners);
		if (arrow != null)
		{
			if (viewMode == Attackable.ViewMode.EDITOR)
			{
				Spawner2.Destroy2(arrow.gameObject);
			}
			else
			{
				Destroy(arrow.gameObject);
			}
			arrow = null;
		}
	}
	
	public void CreateProjectile(int isGap)
	{
		StartCoroutine(CreateProjectileCo(isGap));
	}
	
	private IEnumerator CreateProjectileCo(int isGap)
	{
		if (arrow != null)
		{
			if (viewMode == Attackable.ViewMode.EDITOR)
			{
				Spawner2.Destroy2(arrow.gameObject);
			}
			else
			{
				Destroy(arrow.gameObject);
			}
		}
		
		if (viewMode == Attackable.ViewMode.EDITOR)
		{
			arrow = Spawner2.SpawnByName(attackArrowModel, launchPosition.position, Quaternion.identity).GetComponent<Arrow>();
		}
		else
		{
			arrow = (Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/" + attackArrowModel)) as GameObject).GetComponent<Arrow>() ;
		}
		
		// Remembers the arrow's original parent so FireProjectile can restore it at launch.
		previousParent = arrow.gameObject.transform.parent;
		// The arrow carries this turret, its team and its damage; the last argument is true only
		// in game view.
		arrow.SetInfo(this, this.team, attackDamage, 18, this.viewMode == ViewMode.GAME);
		arrow.transform.parent = launchPosition;
		arrow.transform.localPosition = Vector3.zero;
		arrow.transform.localRotation = Quaternion.identity;
		arrow.transform.localScale = Vector3.one;
	
		// With a positive isGap, waits 1 / attackRate seconds before clearing isFiring; for
		// example, a rate of 2 gives 0.5 s.
		if (isGap > 0)
		{
			yield return new WaitForSeconds(1 / attackRate);
		}
		
		anim.SetBool("isFiring", false);
	}
	

	public void FireProjectile()
	{
		if (health.isAlive == true && currentTarget != null && arrow != null)
		{
			// Detaching the arrow lets it fly free instead of following launchPosition.
			arrow.transform.parent = previousParent;
			lockRotationTime = Time.time + 0.5f;
			
			if (arrow.gameObject.activeInHierarchy)
			{
				float angle = 0;
				float distance = 0;
				if (currentTarget != null)
				{
					distance = Vector3.Distance(arrow.transform.position, currentTarget.targetPosition.position);
				}
				float heightDiff = arrow.transform.position.y - currentTarget.targetPosition.position.y;
				// For example, distance 4 and heightDiff 1 give 5 - 12 + 9 * 0.7 * 1 = -0.7.
				angle =  5 - distance * 3f;
				angle += (13 - distance) * 0.7f * heightDiff;
				
				// Raises the target position by (distance - 2) * (1 + heightDiff / 15) / 1.8;
				// distance 11 and heightDiff 0 give 5 units.
				Vector3 heightLimitPosition = currentTarget.targetPosition.position + Vector3.up * (distance - 2) * (1 + heightDiff / 15) / 1.8f;
				arrow.ActivateWithAngle(angle, heightLimitPosition);
			}
			
			// Cleared even when inactive, so the next CreateProjectile makes a new arrow and does
			// not destroy this one.
			arrow = null;
		}
	}

	public override void BeDiscombobulated ()
	{
		// Setting this stops Update from aiming or restarting fire.
		isDiscombob = true;
		anim.SetBool("isFiring", false);
		anim.SetBool("isDiscombob", true);
		
		DoDiscombulatedEffects();
	}
}
