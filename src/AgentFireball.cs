/*
 * Fireball projectile: on collision it ignores bodies of its own team, spawns a strike effect and
 * damages anything carrying a Health component, then despawns itself through Spawner2.
 */
using UnityEngine;

public class AgentFireball : Projectile
{
	public ParticleSystem particles;

	override protected void FixedUpdate()
	{
		base.FixedUpdate ();
		if (!this.isActive)
			return;
	}

	void OnCollisionEnter(Collision info)
	{
		Team hitTeam = info.gameObject.GetComponent<Team>();
		// Returning here also skips the despawn below, so the fireball stays live after touching a
		// teammate.
		if (hitTeam != null && hitTeam.type == this.team.type) {
			return; // NO DAMAGE FOR THE HOME TEAM
		}

		Health hitHealth = info.gameObject.GetComponent<Health>();

		if (hitHealth != null)
		{
			GameObject strikePrefab = (GameObject)Spawner2.Spawn(this.strikeEffect, info.contacts[0].point, Quaternion.identity);
			strikePrefab.transform.forward = (-this.transform.forward);
			
			this.DealDamage(hitHealth);
		}
		
		Spawner2.Destroy2(this.gameObject);
	}

	virtual protected void DealDamage(Health health)
	{
		// With no source set, the hit deals nothing.
		if (this.source != null)
		{
			health.Deplete (new HealthUpdateInfo {
				sourceType = HealthDamageSource.ARROW,
				source = this.source,
				amount = this.GetDamage (),
				damageType = HealthDamageType.CORRUPTED_MAGIC
			});
		}
	}
}
