/*
 * Trigger volume around a forest tower that tracks enemy colliders tagged Target and starts the
 * tower's unit release on every enemy entry. It points the tower's unit target at the newest enemy
 * to enter, or at the oldest one still inside after an exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForestTowerReleaseTrigger : MonoBehaviour {

	public ForestTower tower;

	List<GameObject> currentTargets = new List<GameObject>();

	void OnTriggerEnter (Collider col)
	{
		if (col.gameObject.CompareTag ("Target")) {
			var team = col.gameObject.GetComponent<Team>();
			// The team is read from the entering object; only objects on a different team from the
			// tower count.
			if (team.type != tower.team.type) {
				if (!currentTargets.Contains(col.gameObject)) {
					currentTargets.Add (col.gameObject);
					// Each new enemy becomes the target at once, while an exit falls back to the
					// oldest remaining entry.
					tower.UpdateUnitTarget (col.gameObject.GetComponent<Attackable>());
				}
				tower.StartUnitRelease ();
			}
		}
	}

	void OnTriggerExit (Collider col)
	{
		if (col.gameObject.CompareTag ("Target")) {
			var team = col.gameObject.GetComponent<Team>();
			if (team.type != tower.team.type) {
				RemoveTarget (col.gameObject);
			}
		}
	}

	public void RemoveTarget (GameObject target)
	{
		if (currentTargets.Contains(target)) {
			currentTargets.Remove(target);

			// With no enemies left, the target is cleared to null.
			if (currentTargets.Count <= 0) {
				tower.UpdateUnitTarget (null);
			}
			else {
				tower.UpdateUnitTarget (currentTargets[0].GetComponent<Attackable>());
			}
		}
	}

}
