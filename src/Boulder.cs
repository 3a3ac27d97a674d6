/*
 * A projectile that splashes damage onto offensive attackers when it reaches the floor, then
 * returns to the pool or is destroyed. Activate tells physics to ignore every enabled offensive
 * collider, so only the floor can end its flight. Damage fades linearly to zero at 4.5 units from
 * the impact point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boulder : Projectile
{
	public void ApplyTexture(Team team)
	{
		// Changes the shared material, so every renderer using it gets the texture; the corrupted
		// faction loads the name with a "_Corrupted" suffix.
		base.renderer.sharedMaterial.SetTexture("_MainTex", Resources.Load(base.renderer.sharedMaterial.name + ((team.faction != FactionType.CORRUPTED) ? string.Empty : "_Corrupted")) as Texture2D);
	}

	public override void Activate()
	{
		base.Activate();
		List<Collider> list = new List<Collider>();
		if (GameSceneManager.instance != null)
		{
			list = GameSceneManager.instance.offensiveColliders;
		}
		foreach (Collider current in list)
		{
			if (current.enabled)
			{
				Physics.IgnoreCollision(base.collider, current);
			}
		}
	}

	private void OnCollisionEnter(Collision info)
	{
		if (info.collider.CompareTag("Floor"))
		{
			this.Explode();
		}
	}

	private void Explode()
	{
		List<Attacker> list = new List<Attacker>();
		list.AddRange(GameSceneManager.instance.offensiveAttackers);
		float num = 4.5f;
		foreach (Attacker current in list)
		{
			float num2 = Vector3.Distance(base.transform.position, current.transform.position);
			if (num2 < num)
			{
				// Linear falloff: 100 damage at 1.5 units gives 100 × (3 / 4.5) ≈ 66.7; results of
				// 0.5 or less are skipped.
				float amount = this.GetDamage() * ((num - num2) / num);
				if (amount > 0.5f)
				{
					current.health.Deplete(new HealthUpdateInfo
					{
						sourceType = HealthDamageSource.EXPLOSION,
						source = this.source,
						amount = amount
					});
				}
			}
		}
		if (this.strikeEffect != null)
		{
			GameObject gameObject = Spawner2.SpawnByName(this.strikeEffect.name, base.transform.position, Quaternion.identity);
			gameObject.transform.rotation = Quaternion.LookRotation(Vector3.up);
		}
		// Cached boulders go back through Spawner2 instead of being destroyed.
		if (this.isCached)
		{
			Spawner2.Destroy2(base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected override void Timeout()
	{
		if (this.isCached)
		{
			Spawner2.Destroy2(base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
