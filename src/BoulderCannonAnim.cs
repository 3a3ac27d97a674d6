/*
 * Forwards the parameterless CreateProjectile and FireProjectile calls to the BoulderCannon in the
 * parents, which Start finds.
 */
using UnityEngine;

public class BoulderCannonAnim : MonoBehaviour {

	private BoulderCannon boulderCannon;
	
	
	void Start () 
	{
		boulderCannon = GetComponentInParent<BoulderCannon>() as BoulderCannon;
	}

	private void CreateProjectile()
	{
		boulderCannon.CreateProjectile();
	}
	private void FireProjectile()
	{
		boulderCannon.FireProjectile();
	}
}
