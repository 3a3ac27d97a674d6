/*
 * At Start, finds the Dragon in the parents and forwards TriggerFire to it.
 */
using Client.Data.Codex;
using UnityEngine;

public class DragonAnim : MonoBehaviour {

	private Dragon dragon;
	
	
	void Start () 
	{
		dragon = GetComponentInParent<Dragon>() as Dragon;
	}

	private void TriggerFire()
	{
		dragon.TriggerFire();
	}
}
