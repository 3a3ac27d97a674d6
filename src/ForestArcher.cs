/*
 * Runs a bow-using character. ApplyLevel and RefreshModel rebuild the bow from the weapon stat.
 * Animation events drive each shot. TriggerCreateArrowAnim places an arrow in the hand holder,
 * TriggerReleaseArrowAnim fires it with an angle and aim point derived from distance and height
 * difference, and TriggerFinishAttackAnim clears leftovers. Update drives the BowAngle animator
 * float while attacking. Body textures are stored on GlobalAssetManager per faction and team side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class ForestArcher : Character 
{
	public Transform spineJoint;
	public Transform legJoint1;
	public Transform legJoint2;
	public Transform bowHolder;
	public Transform handArrowHolder;

	public GameObject leftShoulder;
	public GameObject rightShoulder;

	protected static Texture2D attackingBodyTexture;
	protected static Texture2D defendingBodyTexture;

	/// <summary>
	/// Arrow spawned in the hand and not yet released. It is cleared by ClearUpArrow or set to null
	/// on release.
	/// </summary>
	private Arrow currentArrow;
	private Transform previousParent;

	private float arrowSpeed = 21f;
	
	private Bow bow;
	private BowInfo bowInfo;
	
	/// <summary>
	/// Snapshots filled by TestStuff, keyed by joint name.
	/// </summary>
	private Hashtable testRotDict = new Hashtable();
	private Hashtable testRotDict2 = new Hashtable();


	public override void SetForCampRaid()
	{
		base.SetForCampRaid ();
	}

	protected override void ApplyLevel()
	{
		base.ApplyLevel();
		
		RefreshModel();	
	}
	
	public override void RefreshModel()
	{
		base.RefreshModel ();
		GenerateWeapon();
	}
	
	protected void GenerateWeapon()
	{
		// The old bow is destroyed first, so repeated refreshes do not stack bows on the hand.
		if (bow != null)
		{
			GameObject.Destroy(bow.gameObject);			
		}
				
		// The bow is looked up by the weapon stat's amount1, truncated to int. Its model name then
		// selects the prefab under the Bows resource folder.
		bowInfo = CodexItems.instance.GetBow((int)level.GetStat(GenericStat.Type.Weapon).amount1);
		
		bow = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Bows/" + bowInfo.model), Vector3.zero, Quaternion.identity)).GetComponent<Bow>();
				
		bow.gameObject.transform.parent = leftHand;
		bow.gameObject.transform.localPosition = Vector3.zero;
		bow.gameObject.transform.localRotation = Quaternion.identity;
	}
	
	//Just used during testing to grab the neutral rotation values of
	//all of the bone joints.
	IEnumerator TestStuff()
	{
		// Takes two snapshots 2 seconds apart and logs each joint's earlier and later euler angles
		// side by side.
		GetChildren(transform,testRotDict);
		yield return new WaitForSeconds(2);
		GetChildren(transform,testRotDict2);
		
		foreach(DictionaryEntry entry in testRotDict)
		{
			Debug.Log (entry.Key + ":" + entry.Value + "," + testRotDict2[entry.Key]);
		}
	}
	
	/// <summary>
	/// Recurses depth-first through the hierarchy. When names repeat, only the first joint with
	/// that name is recorded.
	/// </summary>
	private void GetChildren(Transform t, Hashtable dict)
	{
		int numChildren = t.childCount;
		
		for(int i=0;i<numChildren;i++)
		{
			Transform child = t.GetChild(i);
			if(!dict.Contains(child.name))
			{
				dict.Add(child.name,child.localRotation.eulerAngles);
			}
			GetChildren(child,dict);
		}
	}
	
	protected override void AimAtTarget()
	{
		base.AimAtTarget();
		
		//Only need to rotate parent of the whole shit for the nested version
		if (mobility == CharacterMobility.NESTED)
		{
			Vector3 rotTarget = currentTarget.targetPosition.position;
			rotTarget.y = transform.parent.parent.position.y;	
			transform.parent.parent.LookAt(rotTarget);
		}	

	}
	
	protected override void GenerateOutfit ()
	{
		base.GenerateOutfit ();
		
		// The texture is set on the shared material, so it changes every renderer that uses that
		// material.
		leftShoulder.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = GetExistingBodyTexture();
		rightShoulder.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = GetExistingBodyTexture();
	}	
	
	protected override void Update()
	{
		base.Update();
		
		if (isDoingTestAction)
		{
			anim.SetFloat("BowAngle",0.7f);
		}
		else if (isAttacking)
		{
			//Tilt the bow assembly proprotional to distance to target

			float targetBowAngle = 0.55f + Mathf.Min(0.35f,(distanceToTarget/21));
			if (mobility == CharacterMobility.NESTED)
			{
				targetBowAngle -= ((0.6f - (distanceToTarget/30)));
			}
			anim.SetFloat("BowAngle",targetBowAngle);	
			
		}
	}

	
		
	public override void DoTestAction ()
	{
		base.DoTestAction ();
		anim.SetBool(bow.GetAttackName(),true);	
	}

	protected override bool StartAttack(Attackable target)
	{
		bool result = base.StartAttack(target);
		
		if (result)
		{
			// Each attack plays at a random speed between 0.9 and 1.0. StopAttack restores the
			// speed to 1.0.
			anim.speed = Random.Range(0.9f,1.0f);			
			anim.SetBool(bow.GetAttackName(),true);					
		}
		
		return result;
	}
	
	
	protected override void StopAttack()
	{
		base.StopAttack();
		anim.speed = 1.0f;
		anim.SetBool(bow.GetAttackName(),false);

		ClearUpArrow ();

	}

	private void ClearUpArrow()
	{
		if (currentArrow != null)
		{
			Spawner2.Destroy2(currentArrow.gameObject);
			currentArrow = null;
		}
	}
	
	protected override void Die (HealthUpdateInfo info)
	{
		base.Die (info);
	}
	
	public override void ClearUp (bool isRemoveListeners)
	{
		// The held arrow is cleared before the base cleanup runs.
		ClearUpArrow ();
		base.ClearUp (isRemoveListeners);
	}
	
	#region Different Animation Events
	
	void TriggerCreateArrowAnim()
	{
		// Any arrow left over from an interrupted shot is removed before a new one is made.
		ClearUpArrow ();

		ArrowInfo arrowInfo = CodexItems.instance.GetArrow(bowInfo.arrow);

		GameObject spawned = null;

		// The game view takes arrows from the spawner. The editor view loads the prefab directly
		// from Resources.
		if (viewMode == ViewMode.GAME)
		{
			spawned = Spawner2.SpawnByName(arrowInfo.model, Vector3.zero, Quaternion.identity);
		}
		else if (viewMode == ViewMode.EDITOR)
		{
			spawned = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/" + arrowInfo.model), Vector3.zero, Quaternion.identity);	
		}
					
		currentArrow = spawned.GetComponent<Arrow>();
		previousParent = currentArrow.gameObject.transform.parent;

		currentArrow.SetInfo(this,team,arrowInfo.damage,arrowSpeed,(viewMode == ViewMode.GAME));
		
		currentArrow.transform.parent = handArrowHolder;
		currentArrow.transform.localRotation = Quaternion.identity;
		currentArrow.transform.localPosition = Vector3.zero;
		

		//This is here to accomodate the test action!
		if (this.isDoingTestAction)
		{
			// During the test action the arrow is put on the archer's own layer.
			this.currentArrow.gameObject.layer = this.transform.gameObject.layer;
		}
		
	}
	
	void TriggerReleaseArrowAnim()
	{
		if (currentArrow == null)
		{
			return;
		}
		audio.PlayOneShot(AudioCache.GetClip("arrow_fire"));

		currentArrow.gameObject.transform.parent = previousParent;
		
		if(currentArrow.gameObject.activeInHierarchy){
			
			float angle = 0;
			
			// Example: distance 5 and heightDiff 0 give 5 - 15 = -10. With heightDiff 1, it adds
			// (13 - 5) * 0.7 = 5.6, giving -4.4.
			angle = 5 - (distanceToTarget*3) ;
			angle +=  (13 - distanceToTarget)*0.7f * heightDiff;

			Vector3 target = Vector3.one;
			if (this.isDoingTestAction)
			{
				target = this.transform.position + this.transform.forward*10;
			}
			else
			{
				// The aim point is lifted above the target as distance grows. For example,
				// distance 5 and heightDiff 0 lift it (3 * 1) / 1.8 = 1.67 units.
				target = currentTarget.targetPosition.position + Vector3.up*(((distanceToTarget-2)*(1+heightDiff/15.0f)/1.8f));
			}
			currentArrow.ActivateWithAngle(angle,target);
			
			//Stop it from hitting the wall the base when shot
			if (parentBuilding != null)
			{
				Physics.IgnoreCollision(currentArrow.collider, parentBuilding.collider);
			}					
		}
				
		// Cleared so later cleanup does not destroy an arrow already in flight.
		currentArrow = null;
	}
	
	protected override void TriggerFinishAttackAnim ()
	{
		base.TriggerFinishAttackAnim ();
		
		// Removes an arrow that was created but never released. The test action also ends here and
		// its animator bool is cleared.
		ClearUpArrow();
		
		if (isDoingTestAction)
		{
			isDoingTestAction = false;
			anim.SetBool(bow.GetAttackName(),false);	
		}
	}
	
	#endregion


	protected override Texture2D GetExistingBodyTexture ()
	{
		// NORMAL picks by team side, CORRUPTED shares one texture, and any other faction gets
		// null.
		switch (team.faction)
		{
			case FactionType.NORMAL:
				return this.team.type == TeamType.OFFENCE ? GlobalAssetManager.GetInstance().archerAttackingBodyTexture : GlobalAssetManager.GetInstance().archerDefendingBodyTexture;
			case FactionType.CORRUPTED:
				return GlobalAssetManager.GetInstance().archerCorruptedBodyTexture;
			default:
				return null;
		}
	}
	protected override void SetExistingBodyTexture (Texture2D texture)
	{
		// Factions other than NORMAL and CORRUPTED store nothing.
		switch (team.faction)
		{
			case FactionType.NORMAL:
				if (this.team.type == TeamType.OFFENCE)
				{
					GlobalAssetManager.GetInstance().archerAttackingBodyTexture = texture;
				}
				else if (team.type == TeamType.DEFENCE)
				{
					GlobalAssetManager.GetInstance().archerDefendingBodyTexture = texture;
				}
				break;
			case FactionType.CORRUPTED:
				GlobalAssetManager.GetInstance().archerCorruptedBodyTexture = texture;
				break;
		}
	}
	
	
}
