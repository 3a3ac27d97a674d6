/*
 * Adds a Staff attack type to the unchanged AttackTrigger behaviour.
 */
using UnityEngine;


public class StaffAttackTrigger : AttackTrigger
{
	public Staff.AttackType staffAttackType;
	
	//----------------------------------------------------------------------
	
}
