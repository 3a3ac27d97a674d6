/*
 * Runs a turret that strikes its current target with magic damage at a fixed interval while an
 * attack is active. StartAttack and StopAttack toggle isFiring. Update calls Fire once isFiring is
 * set and nextFireTime has passed, and Fire schedules the next shot. ApplyLevel derives the
 * damage, interval and range from boosted stats and reads the BoltExtend bonus, then calls
 * RefreshModel to rebind the animator, launch point and crystals. With that bonus, each shot can
 * also jump to nearby offensive attackers for scaled damage.
 */
using System;
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

public class BoltTurret : Attacker
{
    public Transform launchPosition;
	/// <summary>
	/// Filled by RefreshModel, and SetHexEntity loops over it to recolour crystals by faction, so a
	/// model must be loaded before SetHexEntity.
	/// </summary>
	private BoltTurretCrystal[] crystals = null;
	private Animator anim;
	public AttackTrigger attackTrigger;
	private float attackDamage = 0f;
	
	public Material mainMaterial;
	
	private bool isFiring = false;
	private float nextFireTime = 0f;
	
	private GameObject effect;

	/// <summary>
	/// Base number of seconds between shots, before the attack rate reduces it.
	/// </summary>
	private float coreFireRate = 2f;
	private float fireInterval = 0f;
    private float attackRange = 0f;

    private Bonus boltExtenderBonus;
    
    public float interval = 4f;
    
    public override void ProcessSpawnCache()
    {
        base.ProcessSpawnCache();
			
        // The faction picks the effect name: friendly uses no suffix and any other faction uses
        // "_Corrupted".
        GameObject effect = Instantiate(Resources.Load("Prefabs/Forest/Effects/BoltTurretStrikeEffect" + ((this.team.faction == FactionType.FRIENDLY) ? String.Empty : "_Corrupted"))) as GameObject;
        Spawner2.spawner.AddToCache(effect, 4);
    }

    public override void ActivateForGame()
    {
        base.ActivateForGame();

        attackTrigger.gameObject.SetActive(true);
    }

    public override void ActivateForEditor()
    {
        base.ActivateForEditor();
    }

    public override void DeactivateForEditor()
    {
        base.DeactivateForEditor();
    }

    public override void SetHexEntity(HexEntity hexEntity)
    {
        base.SetHexEntity(hexEntity);
		string preFix = this.team.faction == FactionType.CORRUPTED ? "_Corrupted": String.Empty; 
		
		mainMaterial.SetTexture("_MainTex", Resources.Load("BoltTurret" + preFix) as Texture2D);
		
		if (this.team.faction == FactionType.CORRUPTED)
		{
			foreach(BoltTurretCrystal crys in crystals)
			{
				crys.renderer.sharedMaterial = GlobalAssetManager.GetInstance().corruptedCrystalMaterial;
			}
		} else if (this.team.faction == FactionType.FRIENDLY) {
			foreach(BoltTurretCrystal crys in crystals)
			{
				crys.renderer.sharedMaterial = GlobalAssetManager.GetInstance().crystalMaterial;
			}
		}
    }

    protected override void ApplyLevel()
    {
        base.ApplyLevel();

        List<GenericStat> appliedStats = GenericStat.DuplicateAndApplyBoosts(level.stats, (def as PlaceableDef).boosts,(def as PlaceableDef).proximityBonus);
        GenericStat attackDamageStat = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackDamage);
        attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();
        float attackRate = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackRate).amount1;
        // The interval shrinks as the rate grows; for example, rate 2 gives 2 - 2 / 4 = 1.5 s and
        // rate 8 gives 0.
        fireInterval = this.coreFireRate - attackRate / 4;
        GenericStat range = appliedStats.Find(obj => obj.type == GenericStat.Type.AttackRange);
        attackRange = range.amount1 + range.GetExtra();
        // The trigger is scaled to the boosted range; the same value also limits bolt jumps in
        // Fire.
        attackTrigger.transform.localScale = Vector3.one * attackRange;

        // Null when no BoltExtend boost applies, which skips the chaining block in Fire.
        boltExtenderBonus = GetBoostBonus(Bonus.Type.BoltExtend);

        RefreshModel();
    }

	public override void RefreshModel ()
	{
		base.RefreshModel ();
				
		anim = currentModel.GetComponent<Animator>();
		launchPosition = currentModel.GetComponentInChildren<BoltTurretLaunch>().transform;
		crystals = currentModel.GetComponentsInChildren<BoltTurretCrystal>();
	}
	
	public override void DoTestAction ()
	{
		base.DoTestAction ();
	}
	
	protected override bool StartAttack (Attackable target)
	{
		bool result = base.StartAttack (target);
		
		if (result == true)
		{
			isFiring = true;
		}
		
		return result;
	}
	
	protected override void StopAttack ()
	{
		base.StopAttack();
		isFiring = false;
	}
	
	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);
		
		if (effect != null)
		{
			Spawner2.Destroy2(effect);
		}
	}

	private void Fire()
	{
		base.audio.PlayOneShot(AudioCache.GetClip("spellcast_targeted"));
        // Only the latest strike effect is kept in effect, and that is the one Die destroys.
        effect = Spawner2.SpawnByName("BoltTurretStrikeEffect" + ((this.team.faction == FactionType.FRIENDLY) ? String.Empty : "_Corrupted"), launchPosition.position, Quaternion.identity);
		BoltTurretStrikeEffect strike = effect.GetComponent<BoltTurretStrikeEffect>();

        strike.Init(launchPosition, currentTarget.targetPosition);

        // The slow lasts as long as the strike effect's repeater, because its amount2 is set to
        // destroyTime.
        if (applySlowBonus != null)
        {
            var bonusClone = applySlowBonus.Clone();
        
            bonusClone.amount2 = strike.repeater.destroyTime;
            currentTarget.ApplyEffect(bonusClone);
        }
		
        currentTarget.health.Deplete(new HealthUpdateInfo
        {
            sourceType = HealthDamageSource.CRYSTAL,
            source = this,
            amount = attackDamage,
            damageType = HealthDamageType.MAGIC
        }
		);
#region BoltExtender

        if (boltExtenderBonus != null && currentTarget != null)
        {
            // The candidate pool is a copy of the offensive attackers without the primary target.
            List<Attacker> attackers = new List<Attacker>(GameSceneManager.instance.offensiveAttackers);

            attackers.Remove(currentTarget as Attacker);

            // Each jump searches from the primary target for the nearest remaining attacker and
            // hits it only within attackRange, then removes it so no attacker is hit twice; for
            // example, amount 2, amount2 0.5 and damage 20 hit up to two more attackers for 10
            // each.
            for (int i = 0; i < boltExtenderBonus.amount; i++)
            {
                // Starting at 100 means attackers 100 units away or more are never picked.
                float distance = 100;
                Attacker target = null;

                foreach (Attacker attacker in attackers)
                {
                    float currentDistance = Vector3.Distance(currentTarget.targetPosition.position, attacker.targetPosition.position);

                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        target = attacker;
                    }
                }

                if (target != null && distance < attackRange)
                {
                    GameObject effect2 = Spawner2.SpawnByName("BoltTurretStrikeEffect" + ((this.team.faction == FactionType.FRIENDLY) ? String.Empty : "_Corrupted"), launchPosition.position, Quaternion.identity);
                    BoltTurretStrikeEffect strike2 = effect2.GetComponent<BoltTurretStrikeEffect>();

                    strike2.Init(currentTarget.targetPosition, target.targetPosition);

                    if (applySlowBonus != null)
                    {
                        var bonusClone2 = applySlowBonus.Clone();

                        bonusClone2.amount2 = strike2.repeater.destroyTime;
                        target.ApplyEffect(bonusClone2);
                    }

                    target.health.Deplete(new HealthUpdateInfo
                    {
                        sourceType = HealthDamageSource.CRYSTAL,
                        source = this,
                        amount = attackDamage * boltExtenderBonus.amount2,
                        damageType = HealthDamageType.MAGIC
                    });

                    attackers.Remove(target);
                }
            }
		}

#endregion
        // The next shot comes fireInterval seconds after this one.
        nextFireTime = Time.time + fireInterval;
    }
    
    public override bool CheckCanBeDiscombobulated()
    {
        // Always true; BeDiscombobulated only plays the effects and leaves isFiring as it is.
        return true;
    }
    
    public override void BeDiscombobulated()
    {
		DoDiscombulatedEffects();
	}

    protected override void Update ()
	{
		base.Update();
		
		if (isFiring == true && Time.time > nextFireTime)
		{
			Fire();
		}
	}
}
