/*
 * Sits on the animated model and forwards the TriggerFinishComeUp and DealDamage animation events
 * to the FloorSpikes on a parent.
 */
using UnityEngine;

public class FloorSpikesAnim : MonoBehaviour {

	FloorSpikes floorSpikes;

	void Start ()
	{
		floorSpikes = GetComponentInParent<FloorSpikes> ();
	}

	//Used in Anim
	void TriggerFinishComeUp ()
	{
		floorSpikes.TriggerFinishComeUp ();
	}

	//Used in Anim
	void DealDamage ()
	{
		floorSpikes.DealDamage ();
	}
}
