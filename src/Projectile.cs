/*
 * Base for projectiles that stay inert until Activate. SetInfo stores the shooter, team, damage
 * and speed, and Activate turns on collision and physics. FixedUpdate then moves the projectile
 * forward and calls Timeout on each step after timeoutLen seconds, and End stops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : MonoBehaviour
{
	protected float strength;
	protected float damage;
	protected float speed;
	protected bool isActive;
	protected Attacker source;
	protected Team team;
	public  GameObject strikeEffect;
	protected float activationTime;
	
	protected bool isCached = true;
	protected float timeoutLen = 5.0f;
	
	public virtual void SetInfo(Attacker source, Team team, float damage, float speed, bool isCached)
	{
		this.source = source;
		this.team = team;
		this.damage = damage;
		this.speed = speed;
		this.isCached = isCached;
	}
	
	void OnEnable()
	{
		isActive = false;
		// Each enable starts the projectile inert, so a reused instance needs Activate again.
		if(collider) collider.enabled = false;
		
		if(rigidbody != null)
		{
			rigidbody.isKinematic = true;
			rigidbody.detectCollisions = false;
		}
	}
	
	void OnDisable()
	{
		isActive = false;
		if(collider) collider.enabled = false;
	}
	
	public virtual void Activate()
	{
		activationTime = Time.time;
		isActive = true;
		
		collider.enabled = true;
		
		rigidbody.isKinematic = false;
		rigidbody.detectCollisions = true;
		
		var entityColliders = new List<Collider>();

		if(GameSceneManager.instance != null)
		{
			// Defence projectiles ignore defensive colliders and attackers ignore offensive ones.
			// Only colliders enabled at this moment are ignored, and none at all when there is no
			// GameSceneManager.
			entityColliders = team.type == TeamType.DEFENCE ? GameSceneManager.instance.defensiveColliders : GameSceneManager.instance.offensiveColliders;
		}
		
		foreach(var enemyCollider in entityColliders)
		{
			if(enemyCollider.enabled)
			{
				Physics.IgnoreCollision(collider, enemyCollider);
			}
		}
	}
	
	protected virtual void FixedUpdate()
	{
		if(!isActive) return;
		
		// Moves speed times the fixed step on each tick, e.g. speed 10 at 0.02 s moves 0.2 units.
		transform.position += transform.forward * speed * Time.fixedDeltaTime;
		
		if(Time.time > activationTime + timeoutLen)
		{
			Timeout();
		}
	}
	
	protected virtual void Timeout()
	{
	}
	
	protected virtual void End()
	{
		if(!isActive) return;
		
		speed = 0;
		
		rigidbody.isKinematic = true;
		rigidbody.detectCollisions = false;
		collider.enabled = false;
	}
	
	protected virtual float GetDamage()
	{
		// Shooters of the corrupted faction get the codex multiplier, e.g. damage 20 with a
		// multiplier of 1.5 gives 30.
		return damage * (source.team.faction == FactionType.CORRUPTED ? Client.Data.Codex.CodexDefences.instance.GetCorruptedDamageMultiplier() : 1);
	}
}
