/*
 * Relays animation events from the turret model to the parent ArrowTurret, found once in Start,
 * for emerging, loading and firing arrows.
 */
using UnityEngine;

public class ArrowTurretAnim : MonoBehaviour
{
	private ArrowTurret arrowTurret;

	void Start()
	{
		arrowTurret = GetComponentInParent<ArrowTurret>();
	}

	void TriggerFinishEmerge()
	{
		arrowTurret.TriggerFinishEmerge();
	}

	private void CreateProjectile(int isGap)
	{
		arrowTurret.CreateProjectile(isGap);
	}
	
	private void FireProjectile()
	{
		arrowTurret.FireProjectile();
	}
}
