/*
 * Drives a staff-wielding unit that chooses between a close-range burst and a single-target ranged
 * cast. Attack triggers report targets through AddTarget and RemoveTarget. These sort each target
 * into a close list or a range list, next to the shared allTargets list, and every change reruns
 * CheckMageTargets to pick an attack, a chase or the next action. The chosen kind is kept in
 * attackType, which StartMageAttack, StopAttack and the animation callback TriggerDealAttackAnim
 * all read to pick the animator flag and the damage path. The staff built by GenerateWeapon
 * supplies ranges, damage and effect positions, so it must exist before any attack starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data.Codex;

public class ForestMage : Character
{
	/// <summary>
	/// Destroyed in Start for nested units and deactivated by DisableAttack; after the destroy it
	/// compares equal to null, which the check in DisableAttack relies on.
	/// </summary>
	public StaffAttackTrigger closeAttackTrigger;
	private CrystalStaff staff;
	private Staff.AttackType rangeMageAttackType;
	private Staff.AttackType attackType;

	protected static Texture2D attackingBodyTexture;
	protected static Texture2D defendingBodyTexture;

	/// <summary>
	/// Targets reported by a trigger whose staffAttackType is AOE; any entry here takes priority
	/// over ranged targets in CheckMageTargets.
	/// </summary>
	protected List<Attackable> closeActiveTargets = new List<Attackable> ();
	/// <summary>
	/// Targets reported by a CAST trigger; they are only attacked while closeActiveTargets is
	/// empty.
	/// </summary>
	protected List<Attackable> rangeActiveTargets = new List<Attackable> ();
	public ForestMage()
	{
	}

	public override void SetForCampRaid()
	{
		base.SetForCampRaid ();
	}
	
	protected override void Start ()
	{
		base.Start ();
		// A nested unit loses its close trigger here; AimAtTarget then turns its grandparent
		// transform to face targets.
		if( mobility == CharacterMobility.NESTED )
		{
			Destroy( closeAttackTrigger.gameObject );
		}
		maxSpeed = 0.85f;
	}

	/// <summary>
	/// Warms the spawner cache with one burst effect and one strike effect for the given faction,
	/// without needing an instance. Any faction other than NORMAL uses the _Corrupted prefabs, and
	/// these names match those passed to SpawnByName in TriggerDealAttackAnim.
	/// </summary>
	public static void ProcessSpawnCacheStandalone( FactionType faction )
	{
		Spawner2.spawner.AddToCache( GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Effects/MageAoEEffect" + ( faction == FactionType.NORMAL ? string.Empty : "_Corrupted") ) ) as GameObject, 1 );
		Spawner2.spawner.AddToCache( GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Effects/MageRangeStrikeEffect" + ( faction == FactionType.NORMAL ? string.Empty : "_Corrupted") ) ) as GameObject, 1 );
	}

	/// <summary>
	/// Same caching as the standalone version, but keyed on this unit's own team faction.
	/// </summary>
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();

		Spawner2.spawner.AddToCache( GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Effects/MageAoEEffect" + ( team.faction == FactionType.NORMAL ? string.Empty : "_Corrupted") )) as GameObject, 1 );
		Spawner2.spawner.AddToCache( GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Effects/MageRangeStrikeEffect" + ( team.faction == FactionType.NORMAL ? string.Empty : "_Corrupted") )) as GameObject, 1 );
	}
	
	public override void ActivateForEditor()
	{
		base.ActivateForEditor();
		
		anim.SetBool( "MageIdleV2", true );
	}

	/// <summary>
	/// Clears the mage-only lists before the base cleanup, so no stale target carries into the next
	/// game.
	/// </summary>
	public override void DeactivateForGame()
	{
		closeActiveTargets.Clear();
		rangeActiveTargets.Clear();
		
		base.DeactivateForGame();
	}

	/// <summary>
	/// Every reported target enters allTargets once, with a single OnDie subscription guarded by
	/// the Contains check. Only PROXIMITY reports also land in the close or range list, chosen by
	/// the reporting trigger's staff attack type. For PROXIMITY the trigger must be a
	/// StaffAttackTrigger, because the result of the cast is dereferenced.
	/// </summary>
	public override void AddTarget( AttackTrigger attackTrigger, Attackable target, AddAttackType type )
	{
		if( !allTargets.Contains( target ) )
		{
			target.OnDie += HandleOnTargetDie;
			allTargets.Add( target );
		}
		
		if( type == AddAttackType.PROXIMITY )
		{
			Staff.AttackType triggerType = ( attackTrigger as StaffAttackTrigger ).staffAttackType;
			
			if( triggerType == Staff.AttackType.CAST )
			{
				if( !rangeActiveTargets.Contains( target ) )
				{	
					rangeActiveTargets.Add( target );
				}
			}
			
			else if( triggerType == Staff.AttackType.AOE )
			{
				if( !closeActiveTargets.Contains( target ) )
				{	
					closeActiveTargets.Add( target );
				}
			}
		}
		
		// Re-evaluated after every add, so a new close target can preempt a running cast.
		CheckMageTargets();
	}
	
	/// <summary>
	/// A death purges the target from every list and undoes the OnDie subscription. Any other
	/// removal only drops it from the list that matches the trigger, leaving it in allTargets so
	/// CheckMageTargets can still chase it.
	/// </summary>
	public override void RemoveTarget( AttackTrigger trigger, Attackable target, RemoveAttackTargetType type )
	{
		if( type == RemoveAttackTargetType.DIED )
		{
			if( allTargets.Contains( target ) )
			{	
				target.OnDie -= HandleOnTargetDie;
				allTargets.Remove( target );
			}
			if( closeActiveTargets.Contains( target ) )
			{	
				closeActiveTargets.Remove( target );
			}
			if( rangeActiveTargets.Contains( target ) )
			{	
				rangeActiveTargets.Remove( target );
			}
			
			// Clearing the current target makes CheckMageTargets below start a fresh attack, since
			// a null currentTarget forces a restart.
			if( target == currentTarget )
			{
				ResetTarget();
			}
		}
		else
		{
			Staff.AttackType triggerType = ( trigger as StaffAttackTrigger ).staffAttackType;
			
			if( triggerType == Staff.AttackType.AOE )
			{
				if( closeActiveTargets.Contains( target ) )
				{	
					closeActiveTargets.Remove( target );
				}
			}
			else if( triggerType == Staff.AttackType.CAST )
			{
				if( rangeActiveTargets.Contains( target ) )
				{	
					rangeActiveTargets.Remove( target );
				}
			}
		}
		
		CheckMageTargets();
	}

	protected override void CheckTargets()
	{
		CheckMageTargets();
	}

	/// <summary>
	/// Picks the action by priority: close targets start a burst, otherwise range targets start a
	/// cast, otherwise a known but unreachable target is chased, otherwise the unit stops and asks
	/// for its next action. An attack already running of the wanted kind is left alone, so the
	/// first list entry is taken only when the kind switches or when no target is held.
	/// </summary>
	private void CheckMageTargets()
	{
		if( closeActiveTargets.Count > 0 )
		{
			if( currentTarget == null || attackType != Staff.AttackType.AOE )
			{
				StartMageAttack( Staff.AttackType.AOE, closeActiveTargets[ 0 ] );
			}
		}
		else if( rangeActiveTargets.Count > 0 )
		{
			if( currentTarget == null || attackType != Staff.AttackType.CAST )
			{
				StartMageAttack( Staff.AttackType.CAST, rangeActiveTargets[ 0 ] );
			}
		}
		else
		{
			// These targets are in neither proximity list, for example one that walked out of cast
			// range, so the first of them is chased.
			if( allTargets.Count > 0 )
			{
				StopAttack();
				ResetTarget();

				ChaseTarget( allTargets[0] );
			}
			else
			{
				StopAttack();
				ResetTarget();
				
				// CheckNextAction runs only once base StopAttack has left isAttacking false.
				if( !isAttacking )
				{
					CheckNextAction();
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the running attack first, while attackType still holds the old kind, so StopAttack
	/// lowers the old animator flag before the new one is raised. The animator gets a random speed
	/// between 0.9 and 1, which StopAttack sets back to 1.
	/// </summary>
	private void StartMageAttack( Staff.AttackType attackType, Attackable target )
	{
		if( isAttacking )
		{
			StopAttack();
		}

		this.attackType = attackType;
		base.StartAttack( target );
		
		anim.speed = UnityEngine.Random.Range( 0.9f, 1f );
		anim.SetBool( staff.GetAttackName( attackType ), true );
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		if( anim != null )
		{
			anim.speed = 1;
			anim.SetBool( staff.GetAttackName( attackType ), false );
		}
	}

	public override void ResetAllTargets()
	{
		base.ResetAllTargets();
		
		closeActiveTargets.Clear();
		rangeActiveTargets.Clear();
	}

	protected override void AimAtTarget()
	{
		base.AimAtTarget();
		
		// Only nested units turn here. The target point's height is replaced by the grandparent's
		// height, so LookAt only yaws the mount and keeps it level.
		if( mobility == CharacterMobility.NESTED )
		{
			// Rotate the Character to face the target
			Vector3 cpos = currentTarget.targetPosition.position;
			cpos.y = transform.parent.parent.position.y;
			transform.parent.parent.LookAt( cpos );
		}
	}

	/// <summary>
	/// Rolls an instant kill only in camp raids, with a chance read per enemy class; classes not
	/// listed keep 0 and never pass. Range(0, 1000) yields 0 to 999, so a chance of 0.25 passes for
	/// rolls 0 to 249, which is 25 in 100, and a chance of 1 always passes.
	/// </summary>
	private bool CalculateKillShot( Attackable enemy )
	{
		if( GameSceneManager.instance.mode == GameMode.CAMP_RAID )
		{
			float killShotChance = 0;
			if( enemy is ForestSoldier )
			{
				killShotChance = CodexGeneral.instance.killShotChance_M_S;
			}
			else if( enemy is ForestArcher )
			{
				killShotChance = CodexGeneral.instance.killShotChance_M_A;
			}
			else if( enemy is ForestMage )
			{
				killShotChance = CodexGeneral.instance.killShotChance_M_M;
			}
			else if( enemy is ForestChampion )
			{
				killShotChance = CodexGeneral.instance.killShotChance_M_C;
			}

			if( UnityEngine.Random.Range(0, 1000) < ( killShotChance * 1000 ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Called from the attack animation to apply the hit for the current attackType.
	/// </summary>
	protected override void TriggerDealAttackAnim()
	{
		GameObject effect = null;
		float damage = 0;
		string extension = ( team.faction == FactionType.NORMAL ? "" : "_Corrupted" );
		switch( attackType  )
		{
		case Staff.AttackType.AOE:		//Spellcast Burst
			effect = Spawner2.SpawnByName( "MageAoEEffect" + extension, staff.staffBase.position, Quaternion.identity );
			ParticleSystem ps = effect.GetComponentInChildren<ParticleSystem>();
			ps.startColor = ( team.faction == FactionType.CORRUPTED ? Color.red : GameColours.CRYSTAL_EFFECT );
		
			// The burst hits every entry of offensiveAttackers whose target point lies within
			// closeRange of the staff base, with a separate kill-shot roll for each. Walking the
			// list backwards keeps the indices valid if a death removes entries during the loop.
			for( int i = GameSceneManager.instance.offensiveAttackers.Count-1; i >= 0; i-- )
			{
				Attacker enemy = GameSceneManager.instance.offensiveAttackers[ i ];
				float compareDistance = Vector3.Distance( staff.staffBase.transform.position, enemy.targetPosition.position );
				if( compareDistance < staff.info.closeRange )
				{
					enemy.health.Deplete( new HealthUpdateInfo(){ sourceType = staff.damageSource, source = this, amount = staff.info.closeDamage, damageType = HealthDamageType.MAGIC, isKillShot = CalculateKillShot( enemy ) } );
				}
			}
			break;

		case Staff.AttackType.CAST:	//Cast
			// The target may have been reset since the animation began; a cast with no target then
			// deals nothing and spawns no effect.
			if( currentTarget == null )
			{
				return;
			}

			audio.PlayOneShot( AudioCache.GetClip( "spellcast_targeted" ) );
		
			effect = Spawner2.SpawnByName( "MageRangeStrikeEffect" + extension, staff.crystal.transform.position, Quaternion.identity );
			
			CrystalStrikeEffect crystalStrike = effect.GetComponent<CrystalStrikeEffect>();
			// The strike effect is aimed at the target's aim point, while the damage below lands
			// at once.
			crystalStrike.Init( currentTarget.targetPosition );

			damage = staff.info.rangeDamage;
			currentTarget.health.Deplete( new HealthUpdateInfo(){ sourceType = staff.damageSource, source = this, amount = damage, damageType = HealthDamageType.MAGIC, isKillShot = CalculateKillShot( currentTarget ) } );
			break;
		}
	}

	/// <summary>
	/// The model is rebuilt because the level's weapon stat chooses the staff; RefreshModel leads
	/// to GenerateWeapon.
	/// </summary>
	protected override void ApplyLevel()
	{
		base.ApplyLevel();

		RefreshModel();
	}

	public override void RefreshModel ()
	{
		base.RefreshModel ();
		GenerateWeapon ();
	}

	public override void DisableAttack()
	{
		base.DisableAttack();
	
		if( closeAttackTrigger != null )
		{
			closeAttackTrigger.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Replaces any existing staff with one chosen by the level's weapon stat. Its amount1 is the
	/// staff id for CodexItems, and the info's model names the prefab in the staffs folder. The
	/// staff is parented to rightHand with zeroed local position and rotation, and Init(team) runs
	/// before info is assigned.
	/// </summary>
	protected void GenerateWeapon()
	{
		if( staff != null )
		{
			Destroy( staff.gameObject );
		}

		StaffInfo info = CodexItems.instance.GetStaff( (int)level.GetStat( GenericStat.Type.Weapon ).amount1 );
		GameObject gameObject = GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Weapons/Staffs/" + info.model ), Vector3.zero, Quaternion.identity ) as GameObject;
		staff = gameObject.GetComponent< CrystalStaff >();
		staff.Init( team );
		staff.info = info;
		staff.gameObject.transform.parent = rightHand;
		staff.gameObject.transform.localPosition = Vector3.zero;
		staff.gameObject.transform.localRotation = Quaternion.identity;
	}
	
	public override void ApplySilhouette( Material silhouette )
	{
		base.ApplySilhouette( silhouette );
	
		Destroy( staff.crystalEffect );
	}

	protected override void Die( HealthUpdateInfo info )
	{
		base.Die( info );
		
		staff.crystalEffect.Stop();
	}

	/// <summary>
	/// Body textures are cached in GlobalAssetManager per faction and, for NORMAL, per team type,
	/// so all mages of one kind share a single texture. Other factions get null.
	/// </summary>
	protected override Texture2D GetExistingBodyTexture()
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			return ( team.type == TeamType.ATTACK ? GlobalAssetManager.GetInstance().mageAttackingBodyTexture : GlobalAssetManager.GetInstance().mageDefendingBodyTexture );

		case FactionType.CORRUPTED:
			return GlobalAssetManager.GetInstance().mageCorruptedBodyTexture;
		}
		return null;
	}
	
	/// <summary>
	/// Writes the slot that GetExistingBodyTexture reads. For a NORMAL team that is neither ATTACK
	/// nor DEFENCE, nothing is stored.
	/// </summary>
	protected override void SetExistingBodyTexture( Texture2D texture )
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			if( team.type == TeamType.ATTACK )
			{
				GlobalAssetManager.GetInstance().mageAttackingBodyTexture = texture;
			}
			else if( team.type == TeamType.DEFENCE  )
			{
				GlobalAssetManager.GetInstance().mageDefendingBodyTexture = texture;
			}
			break;
		
		case FactionType.CORRUPTED:
			GlobalAssetManager.GetInstance().mageCorruptedBodyTexture = texture;
			break;
		}
	}
}
