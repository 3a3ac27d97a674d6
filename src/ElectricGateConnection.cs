/*
 * Runs one gate connection's particle effect and tracks whether it is on. Its particle material
 * depends on faction.
 */
using Client.Data.Codex;
using UnityEngine;

public class ElectricGateConnection : MonoBehaviour 
{
	public ParticleSystem particles;
	public Material blueEffectMaterial;
	public Material redEffectMaterial;
	
	public bool isActive
	{
		// Only Activate and Deactivate change isActive, and ElectricGate reads it to count the
		// connections still running.
		get;
		private set;
	}
	
	public void Activate()
	{
		isActive = true;
		particles.Play();
	}

	public void Deactivate()
	{
		isActive = false;
		particles.Stop();
	}

	public void SetToFaction(FactionType faction)
	{
		// NORMAL gives blue, CORRUPTED gives red, and any other faction leaves the current
		// material unchanged.
		if (faction == FactionType.NORMAL)
		{
			particles.renderer.sharedMaterial = blueEffectMaterial;
		} 
		else if (faction == FactionType.CORRUPTED)
		{
			particles.renderer.sharedMaterial = redEffectMaterial;
		}
	}
	
	public void Repair()
	{
		// Repair only resets the colour; it does not reactivate the connection.
		SetToFaction(FactionType.NORMAL);
	}
}
