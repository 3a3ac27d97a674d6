/*
 * Handles a mine that explodes when an object tagged "Target" from another team collides with it.
 * The explosion destroys the mine, shows a faction-coloured effect and deals boosted attack damage
 * to the object it hit. When the mine is discombobulated, it blows itself up without hitting
 * anyone.
 */
using System.Collections.Generic;
using System;
using Client.Data.Codex;
using UnityEngine;

public class LeafBomb : Attacker
{
	private float attackDamage;
	
	public override void ActivateForGame() 
	{
		base.ActivateForGame();
		collider.enabled = true;
	}
	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();

		// Attack damage includes boosts and the proximity bonus, the same way other placeables in
		// this code compute it.
		List<GenericStat> stats = GenericStat.DuplicateAndApplyBoosts(level.stats, ((PlaceableDef)def).boosts, ((PlaceableDef)def).proximityBonus);
		
		GenericStat attackDamageStat = stats.Find(obj => obj.type == GenericStat.Type.AttackDamage);
		attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra();
		
		RefreshModel();
	}
	
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();
		
		// The cached effect name depends on the team's faction, so team must be set before this
		// runs.
		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Effects/MineExplosion" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)));
		Spawner2.spawner.AddToCache(effect, 1);
	}
	

	private void OnCollisionEnter(Collision info) 
	{
		if (info.collider.gameObject.CompareTag("Target"))
		{
			Team otherTeam = info.collider.gameObject.GetComponent<Team>() as Team;
			// Objects on the mine's own team do not set it off.
			if (otherTeam.type != team.type)
			{
				this.Explode(info.collider.gameObject.GetComponent<Attackable>() as Attackable);
			}
		}
	}
	
	private void Explode(Attackable target)
	{
		// Taking one more than the current health empties it fully: 50 health takes 51 damage.
		health.Deplete(new HealthUpdateInfo { amount = (health.GetAmount() + 1) });
		
		GameObject effect = Spawner2.SpawnByName("MineExplosion" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty), transform.position, Quaternion.identity);
		// The effect is raised one unit above the mine's position.
		effect.transform.position += Vector3.up;
		
		if (target != null) 
		{
			target.health.Deplete(new HealthUpdateInfo { source=this, sourceType=HealthDamageSource.EXPLOSION, amount=attackDamage });
		}
		
		// Turning off the collider stops later collisions from setting off a second explosion.
		collider.enabled = false;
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
		// A null target means only the mine itself is damaged.
		this.Explode(null);
	}
}
