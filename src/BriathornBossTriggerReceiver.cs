/*
 * Forwards the emerge-finished and root-damage calls to the briathornBoss field, which is not set
 * in this code.
 */
using Client.Data.Codex;
using UnityEngine;

public class BriathornBossTriggerReceiver : MonoBehaviour 
{
	public BriathornBoss briathornBoss;

	private void TriggerFinishEmerge()
	{
		briathornBoss.TriggerFinishEmerge();
	}
	
	private void TriggerRootDamage()
	{
		briathornBoss.TriggerRootDamage();
	}
}
