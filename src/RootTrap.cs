/*
 * Runs a buried root trap that works like the boss: hidden until its first started attack, then
 * added to the hex grid and shown with root and rubble emerging animations. Damage includes
 * boosts, and the root and rubble are scaled by level id. RootTrapTriggerReceiver forwards
 * TriggerFinishEmerge and TriggerRootDamage, which deals damage and can poison Character targets.
 * Update turns mainRoot toward the target.
 */
using System.Collections.Generic;
using System;
using Client.Data.Codex;
using UnityEngine;

public class RootTrap : Attacker
{
	//cache
	public GameObject mainRoot;
	public GameObject mainBody;
	public GameObject mainRubble;
	public GameObject bone;
	
	public Animator rootAnim;
	public Animator rubbleAnim;
	public AttackTrigger attackTrigger;
	
	private float attackDamage;
	protected float lookDamp = 3;
	private bool isHidden = true;

	protected override void Awake () 
	{
		base.Awake();
		// The attack trigger stays off until ActivateForGame turns it on.
		this.DisableAttack();
	}

	public override void SetHexEntity(HexEntity hexEntity) 
	{
		base.SetHexEntity(hexEntity);
		
		mainBody.renderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("RootTrap" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}
	
	public override void ActivateForEditor()
	{
		 rootAnim.SetBool("isIdle", true);
		 rubbleAnim.SetBool("isIdle", true);
	}
	
	public override void ActivateForGame() 
	{
		base.ActivateForGame();
		
		rootAnim.SetBool("isEmerging", false);
		rubbleAnim.SetBool("isEmerging", false);
		
		// The body, collider and health bar stay hidden until StartAttack reveals them.
		mainBody.SetActive(false);
		collider.enabled = false;
		bar.gameObject.SetActive(false);
		
		attackTrigger.gameObject.SetActive(true);
	}
	
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();
		GameObject tempBoulder = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Effects/RootImpactEffect"));
		Spawner2.spawner.AddToCache(tempBoulder, 2);
	}
	
	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();

		List<GenericStat> stats = GenericStat.DuplicateAndApplyBoosts(level.stats, ((PlaceableDef)def).boosts, ((PlaceableDef)def).proximityBonus);

		GenericStat attackDamageStat = stats.Find(obj => obj.type == GenericStat.Type.AttackDamage);
		// If there is no AttackDamage stat, attackDamage keeps its earlier value, which starts at
		// 0.
		if (attackDamageStat != null) {
			attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();
		}
		
		// Level ids 0 to 4 give scales of 0.7, 0.85, 1, 1.2 and 1.4; any other id leaves the
		// current scale unchanged.
		switch(level.id) 
		{
		case 0: 
			{
				mainRubble.transform.localScale = Vector3.one * 0.7f;
				mainRoot.transform.localScale = Vector3.one * 0.7f;	
			}
			break;
		case 1: 
			{
				mainRubble.transform.localScale = Vector3.one * 0.85f;
				mainRoot.transform.localScale = Vector3.one * 0.85f;	
			}
			break;
		case 2: 
			{
				mainRubble.transform.localScale = Vector3.one * 1f;
				mainRoot.transform.localScale = Vector3.one * 1f;	
			}
			break;
		case 3: 
			{
				mainRubble.transform.localScale = Vector3.one * 1.2f;
				mainRoot.transform.localScale = Vector3.one * 1.2f;	
			}
			break;
		case 4: 
			{
				mainRubble.transform.localScale = Vector3.one * 1.4f;
				mainRoot.transform.localScale = Vector3.one * 1.4f;	
			}
			break;
		}
	}
	
	private void DisableAttack() 
	{
		attackTrigger.gameObject.SetActive(false);
	}

	
	public override void DoTestAction()
	{
		base.DoTestAction();
		
		rootAnim.SetBool("isAttacking", true);
	}
	
	protected override bool StartAttack(Attackable target)
	{
		bool didStart = base.StartAttack(target);
		
		if (didStart)
		{
			// The reveal runs only once, because isHidden is cleared at the end.
			if (isHidden) {
				
				GameSceneManager.instance.terrain.hexGrid.AddHexEntity(hexEntity);
				collider.enabled = true;
				
				mainBody.SetActive(true);
				bar.gameObject.SetActive(true);
				rootAnim.SetBool("isEmerging", true);
				rootAnim.SetBool("isIdle", true);
				rubbleAnim.SetBool("isEmerging", true);
				
				isHidden = false;
			}
			rootAnim.SetBool("isAttacking", true);
		}

		return didStart;
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		if (rootAnim != null) {
			rootAnim.SetBool("isAttacking", false);
		}
	}
	
	public void TriggerFinishEmerge()
	{
		rootAnim.SetBool("isEmerging", false);
	}
	
	public void TriggerRootDamage()
	{
		if (currentTarget != null) {
			
			// The poison is read before damage is applied, and it is only applied to targets that
			// are a Character.
			Bonus poison = this.GetPoison();
			
			currentTarget.health.Deplete(new HealthUpdateInfo { sourceType=HealthDamageSource.ROOT_TRAP, source=this, amount=attackDamage });
			
			GameObject effect = Spawner2.SpawnByName("RootImpactEffect", transform.position, Quaternion.identity);
			// The effect is placed 2 units along the direction the root is facing, not the trap's
			// own forward direction.
			effect.transform.position += mainRoot.transform.forward * 2;
			
			if (poison != null && currentTarget is Character) {
				(currentTarget as Character).ApplyEffect(poison);
			}
		}
		
		// A test action plays one attack and then clears the attacking flag.
		if (isDoingTestAction) {
			rootAnim.SetBool("isAttacking", false);
		}
	}
	
	private void Update()
	{
		if (!isHidden && health.isAlive && currentTarget != null) 
        {				
			Vector3 lookPos = currentTarget.transform.position;
            // Matching the trap's own height keeps the turn horizontal.
            lookPos.y = transform.position.y;
			
			Quaternion rotation = Quaternion.LookRotation(lookPos - transform.position);
			// The turn eases at lookDamp times the frame time per frame: 0.06 of the remaining
			// angle at a frame time of 0.02.
			mainRoot.transform.rotation = Quaternion.Slerp(mainRoot.transform.rotation, rotation, Time.deltaTime * lookDamp);
        }
	}
	
	protected override void Die(HealthUpdateInfo info) 
	{
		base.Die(info);
		
		// The collider is turned off so the dead trap no longer takes hits.
		collider.enabled = false;
		rootAnim.SetBool("isDying", true);
	}	
}
