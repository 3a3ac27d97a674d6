/*
 * Arrow projectile that curves toward the ground as it flies, damages bodies outside its own team,
 * and may roll a kill shot in camp raids. A floor hit calls End instead of despawning, while any
 * other non-team hit despawns it.
 */
using UnityEngine;
using Client.Data.Codex;

public class Arrow : Projectile 
{
	public ParticleSystem particles;

	protected override void FixedUpdate()
	{
		base.FixedUpdate ();
		if (!this.isActive)
			return;

		// The blend factor is fixedDeltaTime × speed / 25, so at speed 50 with a 0.02 step the
		// nose turns 4% of the way toward straight down on each step.
		this.transform.forward = Vector3.Slerp (
			this.transform.forward, 
			Vector3.down, 
			Time.fixedDeltaTime * (this.speed / 25f)
		);
	}

	void OnCollisionEnter(Collision info)
	{
		Team hitTeam = info.gameObject.GetComponent<Team>();
		if (hitTeam != null && hitTeam.type == this.team.type) {
			return; // NO DAMAGE FOR THE HOME TEAM
		}

        Health hitHealth = info.gameObject.GetComponent<Health>();
        Attackable hitAttackable = info.gameObject.GetComponent<Attackable>();
        if (hitHealth != null)
        {
			GameObject strikePrefab = (GameObject)Spawner2.Spawn(this.strikeEffect, info.contacts[0].point, Quaternion.identity);
            strikePrefab.transform.forward = (-this.transform.forward);

            this.DealDamage(hitHealth, hitAttackable);
        }

		// On a floor hit, End moves the particle system under the root transform and switches off
		// the light instead of despawning the arrow.
		if (info.gameObject.CompareTag("Floor"))
		{
            this.End();
		}
		else
		{
			Spawner2.Destroy2(this.gameObject);
		}
	}

	bool CalculateKillShot(Attackable enemy)
	{
		if (GameSceneManager.instance.mode == GameMode.CAMP_RAID)
		{
			float chance = 0f;
			if (enemy is ForestSoldier)
			{
				chance = CodexGeneral.instance.killShotChance_A_S;
			}
			else if (enemy is ForestArcher)
			{
				chance = CodexGeneral.instance.killShotChance_A_A;
			}
			else if (enemy is ForestMage)
			{
				chance = CodexGeneral.instance.killShotChance_A_M;
			}
			else if (enemy is ForestChampion)
			{
				chance = CodexGeneral.instance.killShotChance_A_C;
			}
			
			// Random.Range with ints returns 0 to 999, so a chance of 0.25 succeeds for rolls
			// below 250, a 25% kill shot. Enemy types not listed above keep chance 0 and never
			// succeed.
			if (UnityEngine.Random.Range (0, 1000) < chance * 1000)
			{
				return true;
			}
		}
		return false;
	}
	
	virtual protected void DealDamage(Health health, Attackable attackable)
	{
		if (this.source != null)
		{
			health.Deplete (new HealthUpdateInfo {
				sourceType = HealthDamageSource.ARROW,
				source = this.source,
				amount = this.GetDamage (),
				isKillShot = this.CalculateKillShot(attackable)
			});
		}
	}
	
	public void ActivateWithAngle(float angle, Vector3 pos)
	{
		this.Activate();
		
		
		this.transform.LookAt (pos);
	}
	
	override protected void End()
	{
		base.End();
		
		if (this.particles != null)
		{
			this.particles.transform.parent = this.transform.root;
		}
		
		if (this.light != null)
		{
			this.light.enabled = false;
		}
	}
}
