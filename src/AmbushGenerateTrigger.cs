/*
 * Releases the linked ambush when a Target-tagged collider whose team type differs from the
 * ambush's enters this trigger.
 */
using UnityEngine;

public class AmbushGenerateTrigger : MonoBehaviour
{
	public Ambush ambush;
	
	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Target"))
		{	
			Team team = col.gameObject.GetComponent<Team>();
			if (team.type != ambush.team.type)
			{
				ambush.Release(col.gameObject.GetComponent<Attackable>());
			}
		}
	}
}
