/*
 * Turns trigger-collider contacts into target add and remove calls on an owning Attacker. Init
 * stores the attacker and the current local scale, then enables the trigger. Until Init runs, both
 * trigger callbacks and ResetScale return at once. Entries and exits count only for objects tagged
 * "Target" whose Team type differs from the attacker's. They go through the virtual AddTarget and
 * RemoveTarget, which a subclass can override. A melee trigger ignores entering objects whose hex
 * entity is not walkable.
 */
using UnityEngine;


public class AttackTrigger : MonoBehaviour
{
	public Attacker.AttackType attackType;
	
	private Attacker attacker;
	private Vector3 initScale;
	private bool isEnabled;
	
	//----------------------------------------------------------------------
	
	public void Init(Attacker attacker)
	{
		this.attacker = attacker;
		initScale = transform.localScale;
		isEnabled = true;
	}
	
	//----------------------------------------------------------------------
	
	public void ScaleUp()
	{
		// Grows by 10% from the scale captured in Init; for example, (1,1,1) becomes
		// (1.1,1.1,1.1). ResetScale restores it.
		transform.localScale = initScale * 1.1f;
	}
	
	//----------------------------------------------------------------------
	
	public void ResetScale()
	{
		if (isEnabled == true)
		{
			transform.localScale = initScale;
		}
	}
	
	//----------------------------------------------------------------------
	
	void OnTriggerEnter(Collider col)
	{
		if (isEnabled == false)
			return;
		
		if (col.gameObject.CompareTag("Target"))
		{
			// Team and Attackable are read with GetComponent and used without a null check, so
			// each "Target"-tagged object is expected to carry both.
			Team team = col.gameObject.GetComponent<Team>();

			if (team.type != attacker.team.type)
			{
				Attackable attackable = col.gameObject.GetComponent<Attackable>();
				
				// cannot add buildings that are not walkable in range, they will only be targeted when attacked
				if (attackType == Attacker.AttackType.MELEE &&
				    attackable.hexEntity != null && 
				    attackable.hexEntity.definition.position.walkable == 0)
				{
					return;
				}
				
				// Entries are reported to the attacker as PROXIMITY adds; exits below are reported
				// as DISTANCE removals.
				AddTarget(attackable);
			}
		}
	}
	
	//----------------------------------------------------------------------
	
	protected virtual void AddTarget(Attackable target)
	{
		attacker.AddTarget(this, target, AddAttackType.PROXIMITY);
	}
	
	//----------------------------------------------------------------------
	
	void OnTriggerExit(Collider col)
	{
		if (isEnabled == false)
			return;

		if (col.gameObject.CompareTag("Target"))
		{
			Team team = col.gameObject.GetComponent<Team>();
			
			if (team.type != attacker.team.type)
			{
				RemoveTarget(col.gameObject.GetComponent<Attackable>());
			}
		}
	}
	
	//----------------------------------------------------------------------
	
	protected virtual void RemoveTarget(Attackable target)
	{
		attacker.RemoveTarget(this, target, RemoveAttackTargetType.DISTANCE);
	}
	
	//----------------------------------------------------------------------
}
