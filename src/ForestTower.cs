/*
 * Forest tower that keeps nested defender characters on its archer spots and, once an enemy enters
 * its release trigger, sends out its stored inside units one by one. Nest units come from the
 * ForestTowerPlaceableDef and are rebuilt on activation and whenever the def reports a change.
 * Inside units are copied from the def when the hex entity is set, then used up in random order.
 * Health drives the fire effect, and death hides the live mesh, kills the nest and stops the
 * release loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;

public class ForestTower : Attackable {
	public GameObject liveMesh;
	public GameObject deadMesh;
	public ForestTowerDoor door;
	public List<Transform> archerLocations = new List<Transform>();
	public Transform fireLocation;
	public GameObject destroyExplosionLo;
	public Transform generationPoint;
	public Transform exitToPoint;
	public ParticleSystem fireParticleEffect;
	public ParticleSystem smokeParticleEffect;
	public Material treeMaterial;
	public Material hutMaterial;

	/// <summary>
	/// Characters currently standing on archerLocations; PopulateNestUnits rebuilds this list and
	/// Die empties it.
	/// </summary>
	List<Character> nestCharacters = new List<Character>();
	/// <summary>
	/// Working copy of the def's inside units. GenerateUnitCo removes entries from this copy, so
	/// the def's own list is left unchanged.
	/// </summary>
	List<PlaceableDef> insideUnits = new List<PlaceableDef>();
	Attackable currentUnitTarget; //target that will be attacked by unit release

	bool hasStartedRelease = false;

	public override void ProcessSpawnCache ()
	{
		base.ProcessSpawnCache ();

		(def as ForestTowerPlaceableDef).nestUnits.ForEach(obj => {
			switch(obj.type)
			{
			case PlaceableInfo.Type.Mage:
				ForestMage.ProcessSpawnCacheStandalone(team.faction); break;
			}
		});

		nestCharacters.ForEach(character => {
			
			character.ProcessSpawnCache();
			
		});
	}

	public override void ActivateForGame ()
	{
		base.ActivateForGame ();

		StartCoroutine (PopulateNestUnits ((def as ForestTowerPlaceableDef).nestUnits));
	}

	public override void ActivateForEditor ()
	{
		base.ActivateForEditor ();
		
		StartCoroutine (PopulateNestUnits ((def as ForestTowerPlaceableDef).nestUnits));
	}

	public override void SetHexEntity (HexEntity hexEntity)
	{
		base.SetHexEntity (hexEntity);

		if (def is ForestTowerPlaceableDef)
		{
			(def as ForestTowerPlaceableDef).OnNestUnitsChanged += HandleNestUnitsChanged;
			insideUnits = new List<PlaceableDef>((def as ForestTowerPlaceableDef).insideUnits);
		}

		treeMaterial.SetTexture("_MainTex", Resources.Load("ForestTower_Tree" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
		hutMaterial.SetTexture("_MainTex", Resources.Load("ForestTower_Hut" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}

	public override void ClearUp (bool isRemoveListeners)
	{
		// Unsubscribes before the base cleanup, so later nest changes on the def stop reaching
		// this tower.
		if (def is ForestTowerPlaceableDef)
		{
			(def as ForestTowerPlaceableDef).OnNestUnitsChanged -= HandleNestUnitsChanged;
		}

		base.ClearUp (isRemoveListeners);
	}
	
	void HandleNestUnitsChanged ()
	{
		StartCoroutine (PopulateNestUnits ((def as ForestTowerPlaceableDef).nestUnits));
	}

	protected override void HandleOnHealthUpdated (int health, float percent, HealthUpdateInfo info)
	{
		base.HandleOnHealthUpdated (health, percent, info);

		float threshold = 0.7f;
		float maxFlames = 14;
		if (percent < threshold) {
			// Below 70% health the flame rate rises linearly toward 14. At 35% it is 14 -
			// (int)(0.35*14/0.7) = 7, at 0% it is 14, and just under 70% it is 1.
			fireParticleEffect.emissionRate = maxFlames - (int)(percent * maxFlames / threshold);
		}
	}

	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);
		
		collider.enabled = false;
		liveMesh.SetActive (false);
		fireParticleEffect.Stop ();
		smokeParticleEffect.gameObject.SetActive (true);
		
		RemoveNestCharacters ();
		
		// Stopping by name works only because StartUnitRelease started AutoGenerateUnit by name.
		StopCoroutine("AutoGenerateUnit"); //part of unit release
	}

	public IEnumerator PopulateNestUnits (List<PlaceableDef> nestUnits)
	{
		// The range indicator is hidden while the nest is torn down and rebuilt, then refreshed a
		// frame later, after Destroy has taken effect.
		Messenger.postMessage (GameMessageType.HideRangeIndicator);

		nestCharacters.ForEach (obj => {
			Destroy (obj.gameObject);
		});
		nestCharacters.Clear ();

		if (nestUnits.Count > 0) {
			// Every archer location gets a copy of the first nest unit only. An empty list leaves
			// the nest bare.
			foreach (var loc in archerLocations) {
				var placeableDef = nestUnits [0];
				var unit = GameSceneManager.instance.GenerateUnit (placeableDef, false, Vector3.zero, Quaternion.identity, TeamType.DEFENCE, false, CharacterMobility.NESTED).GetComponentInChildren<Character> ();
				unit.collider.enabled = false;
				// The unit's parent, not the Character itself, is hung on the location and reset
				// to its origin. It is then pushed 0.9 units along its forward axis.
				unit.transform.parent.parent = loc.transform;
				unit.transform.parent.localPosition = Vector3.zero;
				unit.transform.parent.localRotation = Quaternion.identity;
				unit.transform.parent.position += unit.transform.parent.forward * 0.9f;
				unit.SetParentBuilding (gameObject);

				// Nested archers and mages get a 1.5x attack trigger radius, so a radius of 4
				// becomes 6.
				if (placeableDef.type == PlaceableInfo.Type.Archer) {
					(unit.attackTrigger.collider as SphereCollider).radius *= 1.5f;
				} else if (placeableDef.type == PlaceableInfo.Type.Mage) {
					((unit as ForestMage).attackTrigger.collider as SphereCollider).radius *= 1.5f;
				}
				nestCharacters.Add (unit);
			} 
		}

		yield return null;
		Messenger.postMessage (GameMessageType.RefreshRangeIndicator);
	}

	public void RemoveNestCharacters ()
	{
		Debug.Log ("RemoveNestCharacters");

		nestCharacters.ForEach (obj => {
			obj.ForceKill ();
			Character.DestroyPrefab(obj);
		});
		nestCharacters.Clear ();
	}

	/*****************/
	/*** UNIT RELEASE ***/
	/*****************/

	IEnumerator AutoGenerateUnit ()
	{
		// Spawns one unit every 4 seconds until insideUnits is empty. Each GenerateUnitCo removes
		// one entry before its first yield, which runs at once on StartCoroutine, so the loop
		// ends.
		while (insideUnits.Count > 0) {
			GenerateUnit ();
			yield return new WaitForSeconds (4f);
		}
	}

	[ContextMenu ("GenerateUnit")]
	void GenerateUnit ()
	{
		StartCoroutine (GenerateUnitCo ());
	}

	IEnumerator GenerateUnitCo ()
	{
		// Random.Range with int bounds excludes the upper bound, so the index is valid while the
		// list is non-empty.
		var index = Random.Range (0, insideUnits.Count);
		var placeableDef = insideUnits [index];
		insideUnits.RemoveAt (index);

		var unit = GameSceneManager.instance.GenerateUnit (placeableDef, true, generationPoint.transform.position, transform.rotation, TeamType.DEFENCE, true, CharacterMobility.MOBILE).GetComponentInChildren<Character> ();
		unit.DisableAttack ();
		// Lets the new unit walk out through the tower's own collider.
		Physics.IgnoreCollision (collider, unit.collider);
		// The door opens over 0.8 seconds and closes 2 seconds after this call.
		door.Open (2f);
		yield return new WaitForSeconds (0.2f);

		Vector3 startPos = exitToPoint.position;
		// The aim point is jittered by up to 0.5 on x and z and raised 5 units, then dropped onto
		// the Floor layer within 500 units. If nothing is hit, the raised point itself becomes the
		// target.
		startPos += new Vector3 (Random.Range (-0.5f, 0.5f), 5, Random.Range (-0.5f, 0.5f));
		Ray ray = new Ray (startPos, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 500, 1 << LayerMask.NameToLayer("Floor"))) {
			unit.SetTargetLocation (hit.point);
		} else {
			unit.SetTargetLocation (startPos);
		}
		unit.ForceCalculatePath ();
		yield return new WaitForSeconds (0.7f);
		// Attack stays off for the first 0.9 seconds after spawning, while the unit heads for the
		// exit point.
		unit.EnableAttack ();
	}

	public void StartUnitRelease ()
	{
		//called by trigger

		if (!hasStartedRelease) {
			hasStartedRelease = true;
			StartCoroutine ("AutoGenerateUnit");
		}
	}
	
	public void UpdateUnitTarget (Attackable target)
	{
		currentUnitTarget = target;
	}
}
