/*
 * Runs a staff-wielding enemy that picks between a directional cast and an area strike, using
 * target lists that trigger callbacks keep up to date. AddTarget and RemoveTarget maintain
 * allTargets and the close and range lists, then call CheckMageTargets. That method starts an
 * attack, chases a remembered target or falls back to the next action. Animation events then act
 * on the attack. TriggerCreateProjectile puts a fireball in the right hand, and
 * TriggerDealAttackAnim either releases it or applies area damage. Body textures are cached in
 * static fields per team side and cleared by ResetTextures.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

public class CorruptedAgent : Character
{

    /// <summary>
    /// Destroyed in Start for nested agents, so only mobile agents keep a close-range trigger.
    /// </summary>
    public StaffAttackTrigger closeAttackTrigger; 

	/// <summary>
	/// Static, so all instances share one texture for offence and one for defence.
	/// </summary>
	protected static Texture2D attackingBodyTexture;
	protected static Texture2D defendingBodyTexture;

	public enum AttackType
	{
		CAST,AOE
	}

	protected List<Attackable> closeActiveTargets = new List<Attackable>();//List of active targets in range, updated by enter/exit triggers
	protected List<Attackable> rangeActiveTargets = new List<Attackable>();//List of active targets in range, updated by enter/exit triggers

	private AttackType rangeMageAttackType;
	/// <summary>
	/// Records which attack is running, so StopAttack clears the same animator bool that
	/// StartMageAttack set.
	/// </summary>
	private AttackType attackType;

	/// <summary>
	/// Fireball held in the hand but not yet released. It is destroyed by StopAttack and Die, and
	/// set to null once it is fired.
	/// </summary>
	private AgentFireball currentFireball;
	/// <summary>
	/// Parent the spawner gave the fireball, restored on release so the projectile stops following
	/// the hand.
	/// </summary>
	private Transform previousParent;
	public GameObject agentFireballPrefab;
	
	private StaffInfo staffInfo;
	
	/// <summary>
	/// Passed to the fireball in SetInfo when it is created.
	/// </summary>
	private float fireballSpeed = 25f;
	
	protected override void Start()
	{
		base.Start();

        if (this.mobility == CharacterMobility.NESTED)
        {
            Object.Destroy(this.closeAttackTrigger.gameObject);
        }
        
	}

	public override void ActivateForEditor()
	{
		base.ActivateForEditor ();
		this.anim.SetBool("MageIdleV2",true);
	}






	/// <summary>
	/// A target is subscribed to OnDie only the first time it is seen, so repeated calls do not
	/// stack handlers. Proximity targets go into a target list with no duplicates. The attack
	/// choice is then re-evaluated.
	/// </summary>
	public override void AddTarget(AttackTrigger attackTrigger, Attackable target, AddAttackType type)
	{
		if (!allTargets.Contains(target))
		{
			target.OnDie += HandleOnTargetDie;
			allTargets.Add(target);
		}
			
		if (type == AddAttackType.PROXIMITY)
		{
			
			this.attackType = AttackType.CAST;
			if(this.attackType == AttackType.CAST)
			{
				if (!rangeActiveTargets.Contains(target))
				{
					rangeActiveTargets.Add(target);
				}
			}
			else if(this.attackType == AttackType.AOE)
            {
                if (!closeActiveTargets.Contains(target))
                {
                    closeActiveTargets.Add(target);
                }
            }
			
			
		}
		
		
		CheckMageTargets();		
	}

	/// <summary>
	/// GONE unsubscribes the target and removes it from every list. DIED leaves the lists to
	/// HandleOnTargetDie. Both cases re-run the attack choice.
	/// </summary>
	public override void RemoveTarget(AttackTrigger trigger, Attackable target, RemoveAttackTargetType type)
	{
		if (type == RemoveAttackTargetType.GONE)
		{
			if (allTargets.Contains(target))
			{
				target.OnDie -= HandleOnTargetDie;
				allTargets.Remove(target);
			}
			if (closeActiveTargets.Contains(target))
			{
				closeActiveTargets.Remove(target);
			}
			if (rangeActiveTargets.Contains(target))
			{
				rangeActiveTargets.Remove(target);
			}					
		}
		else if (type == RemoveAttackTargetType.DIED)
		{
			//Handled in event handler
		}

		CheckMageTargets();
	}
	
	protected override void CheckTargets()
	{
		this.CheckMageTargets();
	}

	/// <summary>
	/// Priority order is close targets with AOE, then range targets with CAST, then chasing the
	/// first remembered target, then idling. An attack is restarted only when there is no current
	/// target or the running type differs. For example, while casting (CAST) a close target
	/// appears, so AOE != CAST and the agent switches to the area strike.
	/// </summary>
	private void CheckMageTargets()
	{
		
		Debug.Log ("ForestMage.CheckMageTargets() - closeActiveTargets.Count:"+closeActiveTargets.Count);

		if (closeActiveTargets.Count > 0)
		{
			//AOE attack takes precedence over cast

			Debug.Log ("----currentTarget:"+currentTarget+", attackType:"+attackType);

			if(currentTarget == null){
				this.StartMageAttack(AttackType.AOE,closeActiveTargets[0]);
			}
			else if(attackType != AttackType.AOE){
				this.StartMageAttack(AttackType.AOE,closeActiveTargets[0]);
			}
		}
		else if (rangeActiveTargets.Count > 0)
		{
			//Check again to see if its attacking a close target, if not reset target and attack again
			if (currentTarget == null || (this.attackType != AttackType.CAST ))
			{
				this.StartMageAttack(AttackType.CAST, rangeActiveTargets[0]);
			}
		}
		else if(allTargets.Count > 0) 
		{
			//There are no longer any close active targets, reset to close
			StopAttack();
			ResetTarget();
			ChaseTarget(allTargets[0]);
		}	
		else 
		{
			StopAttack();
			ResetTarget();

			if (!isAttacking)
				CheckNextAction();
		}		
	}

	/// <summary>
	/// Maps an attack type to its animator bool name. An unknown type gives an empty string.
	/// </summary>
	private string GetAttackName(AttackType attackType)
	{
		switch (attackType)
		{
		case AttackType.CAST:
			return "WraithDirectionalCast";
		case AttackType.AOE:
			return "WraithAreCast";
		default:
			return "";
		}
	}
	
	/// <summary>
	/// The running attack is stopped before attackType changes, because StopAttack uses attackType
	/// to pick which animator bool to clear.
	/// </summary>
	private void StartMageAttack(AttackType attackType, Attackable target)
	{
		Debug.Log ("CorruptedAgent.StartMageAttack()");

		if (isAttacking)
		{
			StopAttack();
		}
		this.attackType = attackType;
		StartAttack(target);		
		anim.SetBool(GetAttackName(attackType),true);	
	}	
	
	/// <summary>
	/// Besides clearing the animator bool, this destroys any fireball still held in the hand so it
	/// is not left attached.
	/// </summary>
	protected override void StopAttack()
	{
        Debug.Log("CorruptedAgent.StopAttack() - attackType:" + attackType);

		base.StopAttack();
		anim.SetBool(GetAttackName(attackType),false);
		
		if (currentFireball != null)
			Spawner2.Destroy2(currentFireball.gameObject);
	}
	
	protected void GenerateWeapon()
	{
		// The staff is looked up by the weapon stat's amount1, truncated to int. Its rangeDamage
		// is later handed to each fireball.
		staffInfo = CodexItems.instance.GetStaff((int)level.GetStat(GenericStat.Type.Weapon).amount1);		
	}

	/// <summary>
	/// For nested agents the grandparent turns only about the vertical axis, because the target's
	/// height is flattened to the grandparent's own y.
	/// </summary>
	protected override void AimAtTarget()
	{
		base.AimAtTarget();

		//Only need to rotate parent of the whole shit for the nested version
		if (mobility == CharacterMobility.NESTED)
		{
			Vector3 rotTarget = currentTarget.targetPosition.position;
			rotTarget.y = transform.parent.parent.position.y;	
			transform.parent.parent.LookAt(rotTarget);
		}		
	}
	
	/// <summary>
	/// Animation event that spawns at the origin, then reparents to the right hand with zero local
	/// offset and unit scale. The last SetInfo argument tells the fireball whether the view is the
	/// game view.
	/// </summary>
	public void TriggerCreateProjectile()
	{
        GameObject spawned = Spawner2.Spawn(agentFireballPrefab, Vector3.zero, Quaternion.identity);
		previousParent = spawned.transform.parent;
		currentFireball = spawned.GetComponent<AgentFireball>();
		currentFireball.SetInfo(this,team,staffInfo.rangeDamage,fireballSpeed,(viewMode == ViewMode.GAME));											
		currentFireball.transform.parent = rightHand;
		currentFireball.transform.localPosition = Vector3.zero;
		currentFireball.transform.localScale = Vector3.one;
	}

	protected override void TriggerDealAttackAnim()
	{
		GameObject explosion = null;
		float dist = 0;

		// Animation event applying the hit for whichever attack type is running.
		switch (attackType)
		{
		case AttackType.AOE:
            explosion = Spawner2.SpawnByName("StaffAoEStrike2", rightHand.position, Quaternion.identity);
			ParticleSystem ps = explosion.GetComponentInChildren<ParticleSystem>();

            // Iterating from the end keeps the remaining indices valid if an entry is removed
            // during the loop.
            for (int i = GameSceneManager.instance.offensiveAttackers.Count - 1; i >= 0; i--)
            {
                Attacker current = GameSceneManager.instance.offensiveAttackers[i];
                dist = Vector3.Distance(rightHand.transform.position, current.targetPosition.position);
                // Fixed 10 magic damage to every offensive attacker within 3 units of the hand.
                // For example, one at 2.5 units is hit and one at 3.0 units is not.
                if(dist < 3)
                {
                    float splashDamage = 10f;
                    HealthUpdateInfo info = new HealthUpdateInfo();
                    info.sourceType = HealthDamageSource.EXPLOSION;
                    info.source = this;
                    info.amount = splashDamage;
                    info.damageType = HealthDamageType.MAGIC;
                    current.health.Deplete(info);
                }
            }
			break;
		case AttackType.CAST:
            // With no target the fireball stays in the hand until StopAttack or Die destroys it.
            if (currentTarget == null)
            {
                return;
            }
			audio.PlayOneShot(AudioCache.GetClip("arrow_fire"));
			
			// Reparenting before activation lets the fireball fly independently of the hand.
			currentFireball.gameObject.transform.parent = previousParent;
			
			if(currentFireball.gameObject.activeInHierarchy){
				currentFireball.transform.LookAt(currentTarget.targetPosition);
				currentFireball.Activate();
				
				if (parentBuilding != null)
				{
					// Prevents the fireball from colliding with the building the agent stands in.
					Physics.IgnoreCollision(currentFireball.collider, parentBuilding.collider);
				}
			}
			
			
			// Cleared so StopAttack and Die do not destroy a fireball that is already in flight.
			currentFireball = null;
			
			break;
		}
	}

	protected override void ApplyLevel()
	{
		base.ApplyLevel();
		// Runs after base.ApplyLevel because the weapon stat is read from the applied level.
		GenerateWeapon();		
	}

    // For corrupted agents there is no outfit.
	protected override void GenerateOutfit()
	{
	}
	
	public override void ApplySilhouette(Material silhouette)
	{
		base.ApplySilhouette(silhouette);
	}



	protected override void Die(HealthUpdateInfo info)
	{
		base.Die(info);
		
		// A fireball still in the hand is destroyed along with the agent.
		if (currentFireball != null)
			Spawner2.Destroy2(currentFireball.gameObject);
	}

	public static void ResetTextures()
	{
		attackingBodyTexture = null;
		defendingBodyTexture = null;
	}
	protected override Texture2D GetExistingBodyTexture()
	{
		// Only OFFENCE reads the attacking texture. Every other team type reads the defending one.
		return this.team.type == TeamType.OFFENCE ? attackingBodyTexture : defendingBodyTexture;
	}
	protected override void SetExistingBodyTexture(Texture2D texture)
	{
		// Team types other than OFFENCE and DEFENCE store nothing.
		if (this.team.type == TeamType.OFFENCE)
		{
			attackingBodyTexture = texture;
		}
		else if (team.type == TeamType.DEFENCE)
		{
			defendingBodyTexture = texture;
		}
	}

}
