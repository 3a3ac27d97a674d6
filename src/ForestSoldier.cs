/*
 * Drives a sword unit: it builds its outfit and sword from its faction, team and level, and plays
 * attacks through animator flags that the sword names for the current swordAttackType. StartAttack
 * and StopAttack raise and lower the flag. The animation calls TriggerDealAttackAnim to damage the
 * current target, and TriggerFinishAttackAnim rolls the next attack kind and swaps flags between
 * swings. Shoulder, shield and body textures are shared through slots on GlobalAssetManager keyed
 * by faction and team type, so the first soldier of a kind loads them and later ones reuse them.
 */
using UnityEngine;
using System;
using Client.Data;
using Client.Data.Codex;

public class ForestSoldier : Character
{
	public GameObject shoulderArmour;
	public GameObject armGuard;

	private Texture2D shoulderTexture;
	private Texture2D shieldTexture;
	
	public Material shoulderMaterial;
	public Material shieldMaterial;

	private SwordInfo swordInfo;
	private Sword sword;
	
	public AttentionTrigger attentionTrigger;

	/// <summary>
	/// Starts as THRUST and is rerolled after each finished swing. Every flag that is raised or
	/// lowered is named from it, so it must change only after the old flag is turned off.
	/// </summary>
	private Sword.AttackType swordAttackType = Sword.AttackType.THRUST;

	public ForestSoldier()
	{
	}

	protected override void GenerateOutfit()
	{
		base.GenerateOutfit();
		
		/*	Generate Shoulder outfit	*/
		
		Texture2D texture = Resources.Load( "SoldierShoulder" + ( team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty ) ) as Texture2D;
		shoulderMaterial.mainTexture = texture as Texture;
		
		texture = Resources.Load( "SoldierShield" + ( team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty ) ) as Texture2D;
		shoulderMaterial.mainTexture = texture;
		
		
		// The shared slot is filled by the first soldier of this faction and team type, and later
		// soldiers skip the load. A faction not in the switch below leaves the texture null and
		// stores null.
		shoulderTexture = GetExistingShoulderTexture();
		if( shoulderTexture == null )
		{
			switch( team.faction )
			{
			case FactionType.NORMAL:
				shoulderTexture = Resources.Load( "SoldierShoulder" ) as Texture2D;
				break;
			case FactionType.CORRUPTED:
				shoulderTexture = Resources.Load( "SoldierShoulder_Corrupted" ) as Texture2D;
				break;
			}
			
			SetExistingShoulderTexture( shoulderTexture );
		}
		shoulderMaterial.mainTexture = shoulderTexture;
		
		/*	Generate Shield outfit	*/
		
		shieldTexture = GetExistingShieldTexture();
		// The shield texture follows the same caching pattern as the shoulder.
		if( shieldTexture == null )
		{
			switch( team.faction )
			{
			case FactionType.NORMAL:
				shieldTexture = Resources.Load( "SoldierShield" ) as Texture2D;
				break;
			case FactionType.CORRUPTED:
				shieldTexture = Resources.Load( "SoldierShield_Corrupted" ) as Texture2D;
				break;
			}
			
			SetExistingShieldTexture( shieldTexture );
		}
		shieldMaterial.mainTexture = shieldTexture;
	}

	protected override void ApplyLevel ()
	{
		base.ApplyLevel ();
		
		RefreshModel();
		
		// Set after the base call, so this value is the one left in place.
		maxSpeed = 1.1f;
	}

	public override void RefreshModel ()
	{
		base.RefreshModel ();

		// Armour pieces appear by level id: at id 1 or 2 only the arm guard shows, and from 3 both
		// show.
		armGuard.SetActive( level.id >= 1 );
		shoulderArmour.SetActive( level.id >= 3 );
		
		GenerateWeapon();
	}

	public override void EnableAttack()
	{
		base.EnableAttack();
		
		attentionTrigger.gameObject.SetActive( true );
	}

	public override void DisableAttack()
	{
		base.DisableAttack();
		
		attentionTrigger.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Replaces the sword: the level's weapon stat amount1 is the item id, and the ItemDef's info
	/// gives the prefab model. The new sword is parented to rightHand with zeroed local position
	/// and rotation and unit scale.
	/// </summary>
	protected void GenerateWeapon()
	{
		if( sword != null )
		{
			Destroy( sword.gameObject );
		}
		
		ItemDef itemDef = new ItemDef();
		itemDef.itemId = (int)level.GetStat( GenericStat.Type.Weapon ).amount1;
		swordInfo = itemDef.GetInfo() as SwordInfo;
		
		GameObject gameObject = GameObject.Instantiate( Resources.Load( "Prefabs/Forest/Weapons/Swords/" + swordInfo.model ), Vector3.zero, Quaternion.identity ) as GameObject;
		sword = gameObject.GetComponent< Sword >();
		sword.Init( itemDef );
		sword.gameObject.transform.parent = rightHand;
		sword.gameObject.transform.localPosition = Vector3.zero;
		sword.gameObject.transform.localRotation = Quaternion.identity;
		sword.gameObject.transform.localScale = Vector3.one;
	}

	protected override void Update()
	{
		base.Update();
		
		if( state == CharacterState.ACTIVE || state == CharacterState.INTRO )
		{
			// Feeds a slow blend value to the attack's "Alt" animator float while ACTIVE or INTRO.
			// The value (sin(2t) + 0.99) / 2 runs from -0.005 to 0.995 with a period of about 3.14
			// seconds.
			anim.SetFloat( sword.GetAttackName( swordAttackType ) + "Alt", ( Mathf.Sin( Time.time * 2 ) + 0.99f ) / 2 );
		}
	}

	public override void DoTestAction ()
	{
		base.DoTestAction ();
		anim.SetBool( sword.GetAttackName( swordAttackType ), true ); 
	}
	
	/// <summary>
	/// The animator flag is raised only when the base accepted the attack, so a refused start
	/// leaves the animator untouched.
	/// </summary>
	protected override bool StartAttack( Attackable target )
	{
		bool isAttackStarted = base.StartAttack( target );
		
		if( isAttackStarted )
		{
			anim.SetBool( sword.GetAttackName( swordAttackType ), true );
		}

		return isAttackStarted;
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		anim.SetBool( sword.GetAttackName( swordAttackType ), false );
	}

	protected override void Die( HealthUpdateInfo info )
	{
		base.Die( info );
	}

	/// <summary>
	/// The same roll as the mage's, using the soldier's per-class chances: only in camp raids, with
	/// chance × 1000 compared against an integer roll of 0 to 999.
	/// </summary>
	private bool CalculateKillShot( Attackable enemy )
	{
		if( GameSceneManager.instance.mode == GameMode.CAMP_RAID )
		{
			float killShotChance = 0;
			if( enemy is ForestSoldier )
			{
				killShotChance = CodexGeneral.instance.killShotChance_S_S;
			}
			else if( enemy is ForestArcher )
			{
				killShotChance = CodexGeneral.instance.killShotChance_S_A;
			}
			else if( enemy is ForestMage )
			{
				killShotChance = CodexGeneral.instance.killShotChance_S_M;
			}
			else if( enemy is ForestChampion )
			{
				killShotChance = CodexGeneral.instance.killShotChance_S_C;
			}

			if( UnityEngine.Random.Range(0, 1000) < ( killShotChance * 1000 ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Called by the swing animation; it hits only while ACTIVE and only a held target. Damage is
	/// the sword's damage scaled by GetDamageFactor and rounded, e.g. 12 × 1.25 = 15, and
	/// damageType is left at its default. A kill shot replaces the amount inside Deplete.
	/// </summary>
	protected override void TriggerDealAttackAnim()
	{
		if( state != CharacterState.ACTIVE )
		{
			return;
		}
		
		if( currentTarget != null )
		{
			int damage = Mathf.RoundToInt( sword.GetDamage() * GetDamageFactor() );
			currentTarget.health.Deplete( new HealthUpdateInfo(){ sourceType = sword.damageSource, source = this, amount = damage, isKillShot = CalculateKillShot( currentTarget ) } );
			Spawner2.Spawn( sword.strikeEffect, sword.strikePosition.position, Quaternion.identity );
		}
	}
	
	/// <summary>
	/// Between swings the current flag is lowered, a new kind is rolled and its flag raised, so
	/// consecutive swings can use different animations. A test action instead ends the test: it
	/// rolls the next kind but only lowers the old flag.
	/// </summary>
	protected override void TriggerFinishAttackAnim()
	{
		if( isDoingTestAction )
		{
			isDoingTestAction = false;
			
			Sword.AttackType oldAttackType = swordAttackType;
	
			float random = UnityEngine.Random.Range( 0f, 1f );
			if( random < 0.4f )
			{
				swordAttackType = Sword.AttackType.SWIPE;
			}
			else if( random < 1f )
			{
				swordAttackType = Sword.AttackType.THRUST;
			}
			else
			{
				swordAttackType = Sword.AttackType.CROSS;
			}
			
			anim.SetBool( sword.GetAttackName( oldAttackType ), false);
		}	
		else
		{
			if( state != CharacterState.ACTIVE )
			{
				return;
			}
			
			anim.SetBool( sword.GetAttackName( swordAttackType ), false);

			float random = UnityEngine.Random.Range( 0f, 1f );
			// Rolls below 0.6 give SWIPE, and the rest give THRUST.
			if( random < 0.6f )
			{
				swordAttackType = Sword.AttackType.SWIPE;
			}
			else if( random < 1f )
			{
				swordAttackType = Sword.AttackType.THRUST;
			}
	
			anim.SetBool( sword.GetAttackName( swordAttackType ), true );
		}
	}

	/// <summary>
	/// The shoulder and shield slots follow the body-texture pattern. On read, NORMAL splits into
	/// ATTACK versus every other team type; on write, a NORMAL team that is neither ATTACK nor
	/// DEFENCE is dropped.
	/// </summary>
	protected Texture2D GetExistingShoulderTexture()
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			return ( team.type == TeamType.ATTACK ? GlobalAssetManager.GetInstance().soldierAttackingShoulderTexture : GlobalAssetManager.GetInstance().soldierDefendingShoulderTexture );
			
		case FactionType.CORRUPTED:
			return GlobalAssetManager.GetInstance().soldierCorruptedShoulderTexture;
		}
		return null;
	}
	
	protected void SetExistingShoulderTexture( Texture2D texture )
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			if( team.type == TeamType.ATTACK )
			{
				GlobalAssetManager.GetInstance().soldierAttackingShoulderTexture = texture;
			}
			else if( team.type == TeamType.DEFENCE  )
			{
				GlobalAssetManager.GetInstance().soldierDefendingShoulderTexture = texture;
			}
			break;
			
		case FactionType.CORRUPTED:
			GlobalAssetManager.GetInstance().soldierCorruptedShoulderTexture = texture;
			break;
		}
	}

	protected Texture2D GetExistingShieldTexture()
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			return ( team.type == TeamType.ATTACK ? GlobalAssetManager.GetInstance().soldierAttackingShieldTexture : GlobalAssetManager.GetInstance().soldierDefendingShieldTexture );
			
		case FactionType.CORRUPTED:
			return GlobalAssetManager.GetInstance().soldierCorruptedShieldTexture;
		}
		return null;
	}
	
	protected void SetExistingShieldTexture( Texture2D texture )
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			if( team.type == TeamType.ATTACK )
			{
				GlobalAssetManager.GetInstance().soldierAttackingShieldTexture = texture;
			}
			else if( team.type == TeamType.DEFENCE  )
			{
				GlobalAssetManager.GetInstance().soldierDefendingShieldTexture = texture;
			}
			break;
			
		case FactionType.CORRUPTED:
			GlobalAssetManager.GetInstance().soldierCorruptedShieldTexture = texture;
			break;
		}
	}

	protected override Texture2D GetExistingBodyTexture()
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			return ( team.type == TeamType.ATTACK ? GlobalAssetManager.GetInstance().soldierAttackingBodyTexture : GlobalAssetManager.GetInstance().soldierDefendingBodyTexture );

		case FactionType.CORRUPTED:
			return GlobalAssetManager.GetInstance().soldierCorruptedBodyTexture;
		}
		return null;
	}
	
	protected override void SetExistingBodyTexture( Texture2D texture )
	{
		switch( team.faction )
		{
		case FactionType.NORMAL:
			if( team.type == TeamType.ATTACK )
			{
				GlobalAssetManager.GetInstance().soldierAttackingBodyTexture = texture;
			}
			else if( team.type == TeamType.DEFENCE  )
			{
				GlobalAssetManager.GetInstance().soldierDefendingBodyTexture = texture;
			}
			break;

		case FactionType.CORRUPTED:
			GlobalAssetManager.GetInstance().soldierCorruptedBodyTexture = texture;
			break;
		}
	}
}
