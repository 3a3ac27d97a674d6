/*
 * Tracks a unit's hit points and armour and reports every change. Deplete scales incoming damage
 * through ApplyArmour, except for poison and dragonstrike, and a kill shot overrides the result.
 * It fires OnHealthLost when the amount steps from positive to zero. Replenish, Deplete and Reset
 * all end by firing OnHealthUpdated with the whole amount and its fraction of the start amount.
 * Init must run first, because it sets the start, maximum and armour values.
 */
using UnityEngine;
using Client.Data.Codex;

public enum HealthUpdateType
{
	RESET,
	UPDATE,
	TICK,
	UNPOISON,
	UNFIREBURN,
	PETRIFY,
	UNPETRIFY,
	FREEZE,
	UNFREEZE,
	MIRRORIMAGE,
	UPROOT,
	UNSHIELD,
	THIEF,
	UNTHIEF,
	REPLENISH,
	LAB,
	SLOW,
	UNSLOW,
	SHOCK,
	DEPLETE,
	BLOCK,
	ATTACK,
}

/// <summary>
/// Carries one change through Deplete and the events; Deplete overwrites amount with the damage
/// actually taken.
/// </summary>
public class HealthUpdateInfo
{
	public HealthDamageSource			sourceType;
	public Attacker				source;
	public float				amount;
	public int					duration;
	public HealthUpdateType		type;
	public HealthDamageType		damageType;
	public Vector3  			position;
	public bool                 special1;
	public bool 				isKillShot;
	public bool 				isCrit;
};

public class Health : MonoBehaviour
{
	public delegate void HealthLost( GameObject go, HealthUpdateInfo info );

	public delegate void HealthUpdated( int health, float percent, HealthUpdateInfo info );
	
	public event HealthUpdated OnHealthUpdated;
	
	public event HealthLost OnHealthLost;
	
	public float maxAmount { get; private set; }

	private float amount;
	
	private float armour;
	private float magicArmour;
	private float corruptedMagicArmour;
	private float fireArmour;

	private bool indestructible = false;
	
	private float startAmount = 1f;

	private bool isShielded = false;
	
	public void Init( float startAmount, float armour, float magicArmour, float corruptedMagicArmour, float fireArmour )
	{
		float h = startAmount;
		maxAmount = amount = this.startAmount = h;
		// A negative start amount marks the health indestructible, and isAlive then stays true
		// whatever the amount.
		indestructible = ( startAmount < 0 );

		this.armour = armour;
		this.magicArmour = magicArmour;
		this.corruptedMagicArmour = corruptedMagicArmour;
		this.fireArmour = fireArmour;
	}

	public int GetAmount()
	{
		return (int)( amount );
	}
	
	//returns new amount
	public float Replenish( float increase )
	{
		amount += increase;

		if( amount > maxAmount )
		{
			amount = maxAmount;
		}
		
		HealthUpdateInfo info = new HealthUpdateInfo();
		info.type = HealthUpdateType.REPLENISH;
		info.amount = increase;
		healthUpdated( info );

		return amount;
	}

	public void SetShielded( bool isShielded )
	{
		this.isShielded = isShielded;
	}

	public bool GetShielded()
	{
		return isShielded;
	}

	public static void TestArmour()
	{
		Debug.Log( "50 - 1:" + ApplyArmour( 50, 1 ) );
		Debug.Log( "50 - 20:" + ApplyArmour( 50, 20 ) );
		Debug.Log( "50 - 40:" + ApplyArmour( 50, 40 ) );
		Debug.Log( "50 - 60:" + ApplyArmour( 50, 60 ) );
		Debug.Log( "20 - 1:" + ApplyArmour( 20, 1 ) );
		Debug.Log( "20 - 20:" + ApplyArmour( 20, 20 ) );
		Debug.Log( "20 - 40:" + ApplyArmour( 20, 40 ) );
		Debug.Log( "20 - 60:" + ApplyArmour( 20, 60 ) );
		Debug.Log( "5 - 1:" + ApplyArmour( 5, 1 ) );
		Debug.Log( "5 - 20:" + ApplyArmour( 5, 20 ) );
		Debug.Log( "5 - 40:" + ApplyArmour( 5, 40 ) );
		Debug.Log( "5 - 60:" + ApplyArmour( 5, 60 ) );
	}

	/// <summary>
	/// Damage above the armour keeps between half and all of itself, linear in armour/attack: 50
	/// against 20 gives 50 × (1 − 0.5 × 0.4) = 40. Damage at or below the armour keeps 15% to 50%,
	/// linear in attack/armour: 20 against 40 gives 20 × (0.15 + 0.35 × 0.5) = 6.5. Both branches
	/// give half the attack when the two are equal.
	/// </summary>
	private static float ApplyArmour( float attack, float armour )
	{
		float newAttack = 0;
		if( attack > armour )
		{
			// armour is (atmost) half the attack
			float minPct = 0.5f;
			float maxPct = 1;
			newAttack = attack * ( maxPct - ( maxPct - minPct ) * ( armour / attack ) );
		}
		else
		{
			float minPct = 0.15f;
			float maxPct = 0.5f;
			newAttack = attack * ( minPct + ( maxPct - minPct ) * ( attack / armour ) );
		}

		return newAttack;
	}

	public float Deplete( HealthUpdateInfo info )
	{
		// A shielded health ignores the hit entirely and fires no event.
		if( isShielded )
		{
			return 0;
		}
		
		float scaledAttack = info.amount;
		
		if( info.sourceType != HealthDamageSource.POISON &&
		    info.damageType != HealthDamageType.DRAGONSTRIKE )	// Armour ignores poison and dragonstrike 
		{
			scaledAttack = Mathf.RoundToInt( ApplyArmour( info.amount, armour ) );
		}

		if ( info.isKillShot == true )
		{
			scaledAttack = 100000f;
		}

		info.amount = scaledAttack;
		float previousAmount = amount;
		amount -= scaledAttack;
	
		// The amount is clamped at zero. Die fires only on the step from positive to zero, so
		// later hits on a dead unit report updates but no second loss.
		if( amount <= 0 )
		{
			amount = 0;
			
			if( previousAmount > 0 )
			{
				Die( info );
			}
		}
	
		healthUpdated( info );
		
		return amount;
	}

	protected virtual void Die( HealthUpdateInfo info )
	{
		if( OnHealthLost != null )
		{
			OnHealthLost( gameObject, info );
		}
	}

	private void healthUpdated( HealthUpdateInfo info )
	{
		if( OnHealthUpdated != null )
		{
			// The percent is measured against startAmount; for example, 30 of 120 gives 0.25.
			OnHealthUpdated( GetAmount(), amount / startAmount, info );
		}
	}
	
	public void Reset()
	{
		amount = startAmount;
		
		HealthUpdateInfo info = new HealthUpdateInfo();
		info.type = HealthUpdateType.RESET;
		healthUpdated( info );
	}
	
	public bool isAlive
	{
		get{ return ( indestructible || amount > 0 ); }
	}
}
