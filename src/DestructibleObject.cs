/*
 * Switches an object between a live and a destroyed look, driven by the Health it is given in
 * Init. The health's OnHealthLost event swaps in deadMesh, disables the collider and spawns
 * particleEffect. Enabling the object restores the live mesh and the collider. ManualDestroy and
 * ManualRecover switch it by hand.
 */
using UnityEngine;

public class DestructibleObject : MonoBehaviour 
{
	public GameObject liveMesh;
	public GameObject deadMesh;
	
	private Health health;
	public GameObject particleEffect;

	public void Init( Health health )
	{
		this.health = health;
		// The handler stays subscribed, because nothing in this class removes it.
		health.OnHealthLost += OnHealthLost;
	}
	
	private void OnEnable()
	{
		SetToLive();
	}

	private void OnHealthLost(GameObject go, HealthUpdateInfo info)
	{
		SetToDestroyed();
	}
	
	private void SetToLive()
	{
		collider.enabled = true;
		if (liveMesh != null)
		{
			liveMesh.SetActive(true);
		}
		if (deadMesh != null)
		{
			deadMesh.SetActive(false);
		}
	}
	
	private void SetToDestroyed()
	{
		if (collider)
		{
			collider.enabled = false;		
		}
		if (liveMesh != null)
		{
			liveMesh.SetActive(false);
		}
		if (deadMesh != null)
		{
			deadMesh.SetActive(true);
		}
		if (particleEffect != null)
		{
			Spawner2.Spawn(particleEffect, transform.position, Quaternion.identity);
		}
	}
	
	public void ManualDestroy()
	{
		SetToDestroyed();
	}

	public void ManualRecover()
	{
		SetToLive();
	}
}
