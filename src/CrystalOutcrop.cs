/*
 * Handles a destructible outcrop whose child crystal is hidden when it dies.
 */
using Client.Data.Codex;
using UnityEngine;

public class CrystalOutcrop : Attackable 
{
	protected override void Die(HealthUpdateInfo info) 
	{
		base.Die(info);
		
		CrystalOutcropCrystal crystal = GetComponentInChildren<CrystalOutcropCrystal>();
		crystal.gameObject.SetActive(false);
	}
	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();
		RefreshModel();
		
		// After the model is refreshed, the DestructibleObject has no live mesh.
		this.GetComponent<DestructibleObject>().liveMesh = null;
	}
}
