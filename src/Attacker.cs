/*
 * Adds target choice and tracking to an Attackable. allTargets holds every known enemy, each
 * subscribed to OnDie, while activeTargets holds only those reported in range through PROXIMITY.
 * Any change runs CheckTargets, which attacks the closest target in range if none is current,
 * otherwise chases the closest known one, otherwise stops and asks CheckNextAction. Taking damage
 * adds the attacker as a known target. Death, ClearUp and EndGame drop all targets and detach the
 * death handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attacker : Attackable
{
	public enum AttackType
	{
		MELEE,
		RANGE
	}

	/// <summary>
	/// Set by AssignTarget and cleared by ResetTarget; CheckTargets picks a new one only when it is
	/// null.
	/// </summary>
	protected Attackable currentTarget;
	protected List<Attackable> allTargets = new List<Attackable>();
	protected List<Attackable> activeTargets = new List<Attackable>();
	protected bool isAttacking;
	protected bool isIgnoringTargets;
	protected float baseAttackSpeed = 1f;
	protected float attackSpeed = 1f;
	public List<GameObject> indicators = new List<GameObject>();
	private AttentionTrigger attentionTrigger;

	public float critChance
	{
		get;
		protected set;
	}

	public float stunBonusChance
	{
		get;
		protected set;
	}

	public float stunBonusLength
	{
		get;
		protected set;
	}

	/// <summary>
	/// Includes inactive triggers, so triggers that start disabled are still set up.
	/// </summary>
	public override void ActivateForGame()
	{
		base.ActivateForGame();
		AttackTrigger[] componentsInChildren = base.GetComponentsInChildren<AttackTrigger>(true);
		AttackTrigger[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			AttackTrigger attackTrigger = array[i];
			attackTrigger.Init(this);
		}
		this.attentionTrigger = base.GetComponentInChildren<AttentionTrigger>();
		if (this.attentionTrigger != null)
		{
			this.attentionTrigger.Init(this);
		}
	}

	/// <summary>
	/// Disables the triggers but keeps the target lists.
	/// </summary>
	public override void DeactivateForGame()
	{
		this.StopAttack();
		base.DeactivateForGame();
		AttackTrigger[] componentsInChildren = base.GetComponentsInChildren<AttackTrigger>(true);
		AttackTrigger[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			AttackTrigger attackTrigger = array[i];
			attackTrigger.enabled = false;
		}
		AttentionTrigger componentInChildren = base.GetComponentInChildren<AttentionTrigger>();
		if (componentInChildren != null)
		{
			componentInChildren.enabled = false;
		}
	}

	/// <summary>
	/// Only works after ActivateForGame has found the trigger; repeat calls compound, so two calls
	/// give 100 times the scale.
	/// </summary>
	public virtual void SetForCampRaid()
	{
		if (this.attentionTrigger != null)
		{
			this.attentionTrigger.transform.localScale *= 10f;
		}
	}

	/// <summary>
	/// Living, targetable sources are added as DAMAGE targets, which go into allTargets only, so
	/// out-of-range attackers are chased rather than attacked.
	/// </summary>
	protected override void HandleOnHealthUpdated(int health, float percent, HealthUpdateInfo info)
	{
		base.HandleOnHealthUpdated(health, percent, info);
		if (info.source != null && info.source.isTargetable && info.source.health.isAlive)
		{
			this.AddAttackingTarget(info.source);
		}
	}

	protected virtual void AddAttackingTarget(Attackable target)
	{
		this.AddTarget(null, target, AddAttackType.DAMAGE);
	}

	/// <summary>
	/// The Contains check keeps it to one OnDie subscription per target; only PROXIMITY puts a
	/// target in range.
	/// </summary>
	public virtual void AddTarget(AttackTrigger trigger, Attackable target, AddAttackType type)
	{
		if (!this.allTargets.Contains(target))
		{
			target.OnDie += new Attackable.Died(this.HandleOnTargetDie);
			this.allTargets.Add(target);
		}
		if (type == AddAttackType.PROXIMITY && !this.activeTargets.Contains(target))
		{
			this.activeTargets.Add(target);
		}
		this.CheckTargets();
	}

	protected bool GetCrit()
	{
		float num = UnityEngine.Random.Range(0f, 100f);
		return num < this.critChance;
	}

	protected bool GetStun()
	{
		float num = UnityEngine.Random.Range(0f, 100f);
		return num < this.stunBonusChance;
	}

	protected void HandleOnTargetDie(Attackable go, HealthUpdateInfo info)
	{
		this.RemoveTarget(null, go, RemoveAttackTargetType.DEATH);
	}

	protected void RemoveAllTargets()
	{
		foreach (Attackable current in this.allTargets)
		{
			current.OnDie -= new Attackable.Died(this.HandleOnTargetDie);
		}
		this.allTargets.Clear();
		this.activeTargets.Clear();
	}

	/// <summary>
	/// A non-death removal, such as leaving range, keeps the target in allTargets so it can still
	/// be chased; only death removes it fully and detaches the handler.
	/// </summary>
	public virtual void RemoveTarget(AttackTrigger trigger, Attackable target, RemoveAttackTargetType type)
	{
		if (type == RemoveAttackTargetType.DEATH && this.allTargets.Contains(target))
		{
			target.OnDie -= new Attackable.Died(this.HandleOnTargetDie);
			this.allTargets.Remove(target);
		}
		if (this.activeTargets.Contains(target))
		{
			this.activeTargets.Remove(target);
		}
		if (target == this.currentTarget)
		{
			this.ResetTarget();
		}
		this.CheckTargets();
	}

	/// <summary>
	/// Succeeds only for a target already in range and while this attacker is alive.
	/// </summary>
	public bool TryManualRetarget(Attackable attackable)
	{
		return this.activeTargets.Contains(attackable) && this.StartAttack(attackable);
	}

	/// <summary>
	/// While a current target exists and targets are in range, nothing changes. Does nothing at all
	/// once targets are being ignored.
	/// </summary>
	protected virtual void CheckTargets()
	{
		if (this.isIgnoringTargets)
		{
			return;
		}
		if (this.activeTargets.Count > 0)
		{
			if (this.currentTarget == null)
			{
				Attackable closestTarget = this.GetClosestTarget(this.activeTargets);
				if (closestTarget != null)
				{
					this.StartAttack(closestTarget);
				}
			}
		}
		else if (this.allTargets.Count > 0)
		{
			this.StopAttack();
			this.ResetTarget();
			Attackable closestTarget2 = this.GetClosestTarget(this.allTargets);
			if (closestTarget2 != null)
			{
				this.ChaseTarget(closestTarget2);
			}
		}
		else
		{
			this.StopAttack();
			this.ResetTarget();
			if (!this.isAttacking)
			{
				this.CheckNextAction();
			}
		}
	}

	/// <summary>
	/// Picks the smallest angle from the facing direction; angles never exceed 180, so the 1000
	/// limit accepts every target.
	/// </summary>
	protected Attackable GetTargetInFront(List<Attackable> targets)
	{
		Attackable result = null;
		float num = 1000f;
		foreach (Attackable current in targets)
		{
			Vector3 vector = current.transform.position - base.transform.position;
			Vector3 forward = base.transform.forward;
			float num2 = Vector3.Angle(vector, forward);
			if (num2 < num)
			{
				num = num2;
				result = current;
			}
		}
		return result;
	}

	/// <summary>
	/// Skips null or destroyed entries and ignores anything 1000 units or more away, returning null
	/// if none is left.
	/// </summary>
	protected Attackable GetClosestTarget(List<Attackable> targets)
	{
		Attackable result = null;
		float num = 1000f;
		foreach (Attackable current in targets)
		{
			if (current != null)
			{
				float num2 = Vector3.Distance(base.transform.position, current.transform.position);
				if (num2 < num)
				{
					num = num2;
					result = current;
				}
			}
		}
		return result;
	}

	protected virtual bool StartAttack(Attackable target)
	{
		if (!this.health.isAlive)
		{
			return false;
		}
		this.AssignTarget(target);
		return true;
	}

	protected virtual void AssignTarget(Attackable target)
	{
		this.isAttacking = true;
		this.currentTarget = target;
	}

	protected virtual void StopAttack()
	{
		this.isAttacking = false;
	}

	protected virtual void ChaseTarget(Attackable target)
	{
	}

	protected virtual void CheckNextAction()
	{
	}

	public virtual void ResetAllTargets()
	{
		foreach (Attackable current in this.allTargets)
		{
			current.OnDie -= new Attackable.Died(this.HandleOnTargetDie);
		}
		this.allTargets.Clear();
		this.activeTargets.Clear();
	}

	protected virtual void ResetTarget()
	{
		this.currentTarget = null;
	}

	/// <summary>
	/// isIgnoringTargets makes every later CheckTargets return at once; nothing in this class sets
	/// it back.
	/// </summary>
	public virtual void EndGame(bool isWin)
	{
		this.isIgnoringTargets = true;
		this.StopAttack();
		this.ResetAllTargets();
	}

	/// <summary>
	/// The base raises OnDie before the indicators are removed and the targets cleared.
	/// </summary>
	protected override void Die(HealthUpdateInfo info)
	{
		base.Die(info);
		foreach (GameObject current in this.indicators)
		{
			Spawner2.Destroy2(current);
		}
		this.ClearUp();
	}

	public void ForceKill()
	{
		this.ClearUp();
	}

	public override void ClearUp(bool isRemoveListeners)
	{
		base.ClearUp(isRemoveListeners);
		this.StopAttack();
		this.ResetAllTargets();
	}

	protected override void DoSlow(AttackableEffect effect)
	{
		base.DoSlow(effect);
	}

	/// <summary>
	/// Additive and recomputed from the base each time: base 1 with amount 0.5 gives 1.5, and a
	/// refresh with 0.5 still gives 1.5.
	/// </summary>
	protected override void ApplyAttackSpeed(AttackableEffect effect)
	{
		base.ApplyAttackSpeed(effect);
		this.attackSpeed = this.baseAttackSpeed + effect.bonus.amount;
	}

	protected override void ResetAttackSpeed()
	{
		base.ResetAttackSpeed();
		this.attackSpeed = this.baseAttackSpeed;
	}

	public List<Attackable> GetActiveTargets()
	{
		return this.activeTargets;
	}

	/// <summary>
	/// CheckCanBeDiscombobulated returns false here, so the effect only happens in subclasses that
	/// override it.
	/// </summary>
	public virtual void BeDiscombobulated()
	{
		if (!this.isEffectResistant && this.CheckCanBeDiscombobulated())
		{
			this.DoDiscombulatedEffects();
		}
	}

	public virtual bool CheckCanBeDiscombobulated()
	{
		return false;
	}

	/// <summary>
	/// Drops all targets and ignores new ones, then places an indicator 3 world units above the
	/// object and records it so Die removes it.
	/// </summary>
	protected virtual void DoDiscombulatedEffects()
	{
		this.isIgnoringTargets = true;
		this.StopAttack();
		this.ResetAllTargets();
		GameObject gameObject = Spawner2.SpawnByName(Discombobulate.GetIndicatorName(), this.health.transform.localPosition - Vector3.one * 0.5f, Quaternion.identity);
		gameObject.transform.parent = base.transform;
		gameObject.transform.rotation = Quaternion.LookRotation(Vector3.up);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one * 1.75f;
		gameObject.transform.Translate(Vector3.up * 3f, Space.World);
		this.indicators.Add(gameObject);
	}
}
