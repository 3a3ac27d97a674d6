/*
 * Hidden floor trap that rises on its first attack and hurts every target in its trigger each time
 * the attack animation fires its damage event. Level stats set the damage, RefreshModel supplies
 * the Animator, and StartAttack sets the animation flags. FloorSpikesAnim relays the animation
 * events back into TriggerFinishComeUp and DealDamage. In play the trap cannot be targeted and has
 * no sphere collider.
 */
using UnityEngine;
using Client.Data.Codex;

public class FloorSpikes : Attacker {

	/// <summary>
	/// Only assigned in RefreshModel, so any method that sets animator flags needs a refreshed
	/// model first, as ApplyLevel provides.
	/// </summary>
	Animator anim;
	public AttackTrigger attackTrigger;
	float attackDamage = 0;

	//Used to make sure Spikes are hidden before showing them
	bool isHidden = true;

	public Material mainMaterial;

	public float interval = 4f;

	protected override void Awake ()
	{
		base.Awake ();
		// The trigger stays off until ActivateForGame, so spikes in the editor never strike.
		DisableAttack ();
	}

	public override void SetHexEntity(HexEntity hexEntity)
	{
		base.SetHexEntity(hexEntity);
		
		mainMaterial.SetTexture("_MainTex", Resources.Load("FloorSpikes" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}

	public override void RefreshModel ()
	{
		base.RefreshModel ();

		anim = currentModel.GetComponent<Animator> ();
	}

	void DisableAttack ()
	{
		attackTrigger.gameObject.SetActive (false);
	}

	protected override void ApplyLevel ()
	{
		//Apply defender level to model
		base.ApplyLevel ();

		// Damage is the AttackDamage stat's amount1 plus its extra, taken from a copy of the level
		// stats with boosts and proximity bonus merged in. For example, 10 and 2 give 12.
		var combinedStats = GenericStat.DuplicateAndApplyBoosts (level.stats, (def as PlaceableDef).boosts, (def as PlaceableDef).proximityBonus);
		var attackDamageStat = combinedStats.Find (obj => obj.type == GenericStat.Type.AttackDamage);
		attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra ();
		RefreshModel ();
	}

	public override void ActivateForGame ()
	{
		base.ActivateForGame ();

		isTargetable = false;
		attackTrigger.gameObject.SetActive (true);
		
		// With the sphere collider gone, attackers have nothing to hit, which matches isTargetable
		// being false.
		Destroy (GetComponent<SphereCollider> ());
	}

	public override void ActivateForEditor ()
	{
		base.ActivateForEditor ();

		anim.SetBool ("isIdleUp", true);
	}

	public override void DoTestAction ()
	{
		base.DoTestAction ();

		anim.SetBool ("isAttacking", true);
	}

	protected override bool StartAttack (Attackable target)
	{
		var isAttacking = base.StartAttack (target);
		if (isAttacking) {
			// Only the first successful attack adds the trap to the hex grid, shows its health bar
			// and plays the come-up animation. Later attacks just keep isAttacking set.
			if (isHidden) {
				GameSceneManager.instance.terrain.hexGrid.AddHexEntity (hexEntity);
				bar.gameObject.SetActive (true);
				anim.SetBool ("isComingUp", true);
				isHidden = false;
			}
			anim.SetBool ("isAttacking", true);
		}

		return isAttacking;
	}

	protected override void StopAttack ()
	{
		//It's either I get stopped from the release state, or I hit the end of the "comeup" animation and triggered StartAttacking again, either way
		//I need to do our check to see if we still have targets
		base.StopAttack ();
	}

	public void TriggerFinishComeUp ()
	{
		anim.SetBool ("isComingUp", false);
	}

	public void DealDamage ()
	{
		// The sound plays once per strike, not once per target.
		if (activeTargets.Count > 0) {
			audio.Play ();
		}

		// Iterates from the end of the list. Null entries, which include destroyed Unity objects,
		// are skipped.
		for (var i = activeTargets.Count - 1; i >= 0; i--) {
			var target = activeTargets [i];
			if (target != null) {
				target.health.Deplete (new HealthUpdateInfo{ sourceType = HealthDamageSource.OTHER, source = this, amount = attackDamage });
			}
		}
		
		// During a test action the flag is cleared after the first hit, which ends the attack
		// started by DoTestAction.
		if (isDoingTestAction) {
			anim.SetBool ("isAttacking", false);
		}
	}

	public override bool CheckCanBeDiscombobulated ()
	{
		return true;
	}

	protected override void DoDiscombulatedEffects ()
	{
		anim.SetBool ("isAttacking", false);
		anim.SetBool ("isDiscombob", true);
		base.DoDiscombulatedEffects ();
	}
}
