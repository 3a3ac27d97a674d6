/*
 * Runs a fire-breathing attacker. ApplyLevel reads damage and range from boosted stats and scales
 * the attack trigger to match. ActivateForGame creates one fire effect at the mouth that every
 * attack reuses. TriggerFire, fired by an animation, plays the particles and starts DealDamage.
 * DealDamage hits the target 0.6 seconds later if one is still set. Update turns the body toward
 * the target on the horizontal plane and tilts the fire by distance. Die floats the body upward
 * and withdraws the dragon from combat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client.Data;
using Client.Data.Codex;

public class Dragon : Attacker {

	public GameObject currentFireballPrefab;
	DragonFireball currentFireball;

	public Transform mouthLocation;
	Transform previousParent;

	public Animator anim;
	public AttackTrigger attackTrigger;

	/// <summary>
	/// Damage per breath, refreshed on each ApplyLevel from the boosted stats.
	/// </summary>
	float attackDamage;

	public GameObject mainBody;

	public Material material;

	protected override void ApplyLevel ()
	{
		base.ApplyLevel ();

		// Always refresh the attack damage and range from the archetype
		// It should be a constant so refreshing it on level up doesn't matter
		// It will be useful if we implement boosts in the future
		List<GenericStat> stats = GenericStat.DuplicateAndApplyBoosts(this.level.stats, ((PlaceableDef)this.def).boosts, ((PlaceableDef)this.def).proximityBonus);

		GenericStat attackDamageStat = stats.Find( (obj) => { return obj.type == GenericStat.Type.AttackDamage; } );
		// Damage is the stat's base amount plus its extra. Range below is computed the same way.
		this.attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();
		
		GenericStat attackRangeStat = stats.Find( (obj) => { return obj.type == GenericStat.Type.AttackRange; } );
		float attackRange = attackRangeStat.amount1 + attackRangeStat.GetExtra();

		// The trigger scales uniformly by the range. For example, range 8 gives a scale of (8, 8,
		// 8).
		attackTrigger.transform.localScale = Vector3.one * attackRange;
	}

	public override void ActivateForGame ()
	{
		base.ActivateForGame ();
		// One fire instance is created per activation and reused, with only its particles toggled
		// per attack.
		currentFireball = ((GameObject)Instantiate(currentFireballPrefab)).GetComponent<DragonFireball>();
		currentFireball.gameObject.transform.parent = mouthLocation;
		currentFireball.gameObject.transform.localPosition = Vector3.zero;
	}
	
	public override void ApplySilhouette (Material silhouette)
	{
		base.ApplySilhouette (silhouette);
	}
	
	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);
		anim.SetBool("isDying",true);
		
		StopAttack();
		
		Vector3 endPos = mainBody.transform.position;
		// The body rises 2.3 units over 1 second after a 0.2 second delay, easing in.
		endPos.y += 2.3f;

		iTween.MoveTo(mainBody, iTween.Hash("delay",0.2f, "time",1f, "position",endPos, "easetype",iTween.EaseType.easeInCubic));
		
		// Disabling the collider, leaving the attacker list and turning off the trigger stop the
		// dragon from being targeted or gaining new targets.
		collider.enabled = false;

		GameSceneManager.instance.RemoveAttacker(this);

		attackTrigger.gameObject.SetActive(false);
	}





	protected override bool StartAttack (Attackable target)
	{
		bool result = base.StartAttack (target);
	
		if (result)
		{
			anim.SetBool("isAttacking",true);
		}
		
		return result;
	}
	
	protected override void StopAttack ()
	{
		base.StopAttack ();
		
		if (currentFireball != null)
		{
			// The fire is moved off the mouth to the grandparent and its particles stop, so it no
			// longer follows the head.
			currentFireball.transform.parent = transform.parent.parent;
			currentFireball.particles.Stop();
		} 
		anim.SetBool("isAttacking",false);
	}
	
	public void TriggerFire()
	{
        if (this.currentTarget == null)
        {
            return;
        }
		currentFireball.particles.Play();
		StartCoroutine(DealDamage());
	}
	
	IEnumerator DealDamage()
	{
		yield return new WaitForSeconds(0.6f);
		// The target is checked again after the wait because it may have been cleared in the
		// meantime.
		if (currentTarget != null)
		{
			HealthUpdateInfo info = new HealthUpdateInfo();
			info.damageType = HealthDamageType.FIRE;
			info.amount = attackDamage;
			info.source = this;
			info.sourceType = HealthDamageSource.OTHER;
			currentTarget.health.Deplete(info);
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		//---Dragon target aiming----
		if (currentTarget != null && health.isAlive)
		{ 			
			//Rotate the Dragon body to face the target
			Vector3 dragonTarget = currentTarget.targetPosition.position;			
			dragonTarget.y = mainBody.transform.position.y;			
			mainBody.transform.LookAt(dragonTarget);
			
			//Rotate the Fire to face the target
			float dist = Vector3.Distance(currentTarget.targetPosition.position,mouthLocation.position);
			// Raises the fire aim for near targets and lowers it for far ones. For example,
			// distance 2 gives (6-2)*0.75 = 3 up, distance 6 gives 0, and distance 10 gives -3.
			float shift = (6 - dist)*0.75f;			
			Vector3 fireTarget = dragonTarget;
			fireTarget.y += shift;
			currentFireball.gameObject.transform.LookAt(fireTarget);			
		}
	}
	
}
