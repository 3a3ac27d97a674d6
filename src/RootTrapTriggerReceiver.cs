/*
 * Forwards the emerge-finished and root-damage calls to the rootTrap field, which is not set in
 * this code.
 */
using Client.Data.Codex;
using UnityEngine;

public class RootTrapTriggerReceiver : MonoBehaviour {
	public RootTrap rootTrap;

	private void TriggerFinishEmerge()
	{
		rootTrap.TriggerFinishEmerge();
	}
	
	private void TriggerRootDamage()
	{
		rootTrap.TriggerRootDamage();
	}
}
