/*
 * Runs a boss that stays buried, with no body, collider or health bar, until its first attack
 * starts. It then adds itself to the hex grid, shows its body and plays the emerging animation.
 * Damage comes from the raw AttackDamage stat, with no boosts, and is applied when
 * BriathornBossTriggerReceiver forwards TriggerRootDamage. While it is visible, Update turns
 * mainRoot toward the target.
 */
using System;
using Client.Data.Codex;
using UnityEngine;

public class BriathornBoss : Attacker
{
	//cache
	public GameObject mainRoot;
	public GameObject mainBody;
	public GameObject bone;
	
	public Animator rootAnim;
	public AttackTrigger attackTrigger;
	
	private float damage;
	protected float lookDamp = 3;
	private bool isHidden = true;

	protected override void Awake () 
	{
		base.Awake();
		// The attack trigger stays off until ActivateForGame turns it on, so nothing is detected
		// while the boss is in the editor.
		this.DisableAttack();
	}

	public override void SetHexEntity(HexEntity hexEntity) 
	{
		base.SetHexEntity(hexEntity);
		
		mainBody.renderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("BriathornBoss" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}
	
	public override void ActivateForEditor()
	{
		 rootAnim.SetBool("isIdle", true);
	}
	
	public override void ActivateForGame() 
	{
		base.ActivateForGame();
		
		rootAnim.SetBool("isEmerging", false);
		
		mainBody.SetActive(false);
		collider.enabled = false;
		bar.gameObject.SetActive(false);
		// The damage is read once at activation, so stat changes made later are not picked up.
		damage = level.GetStat(GenericStat.Type.AttackDamage).amount1;
		
		attackTrigger.gameObject.SetActive(true);
	}
	
	public override void ProcessSpawnCache()
	{
		base.ProcessSpawnCache();
		GameObject tempBoulder = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Effects/RootImpactEffect"));
		Spawner2.spawner.AddToCache(tempBoulder, 2);
	}
	
	
	protected override void ApplyLevel()
	{
		base.ApplyLevel();
	}
	
	private void DisableAttack() 
	{
		attackTrigger.gameObject.SetActive(false);
	}

	
	public override void DoTestAction()
	{
		base.DoTestAction();
		
		rootAnim.SetBool("isAttacking", true);
	}
	
	protected override bool StartAttack(Attackable target)
	{
		bool didStart = base.StartAttack(target);
		
		if (didStart)
		{
			// The reveal runs only once, because isHidden is cleared at the end.
			if (isHidden) {
				GameSceneManager.instance.terrain.hexGrid.AddHexEntity(hexEntity);
				collider.enabled = true;
				
				mainBody.SetActive(true);
				bar.gameObject.SetActive(true);
				rootAnim.SetBool("isEmerging", true);
				rootAnim.SetBool("isIdle", true);
				
				isHidden = false;
			}
			rootAnim.SetBool("isAttacking", true);
		}

		return didStart;
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		if (rootAnim != null) {
			rootAnim.SetBool("isAttacking", false);
		}
	}
	
	public void TriggerFinishEmerge()
	{
		rootAnim.SetBool("isEmerging", false);
	}
	
	public void TriggerRootDamage()
	{
		if (currentTarget != null) {
			currentTarget.health.Deplete(new HealthUpdateInfo { sourceType=HealthDamageSource.ROOT_TRAP, source=this, amount=damage });
			
			// The impact effect appears 2 units in front of the boss's own transform.
			GameObject effect = Spawner2.SpawnByName("RootImpactEffect", transform.position, Quaternion.identity);
			effect.transform.position += transform.forward * 2;
		}
		
		// A test action plays one attack and then clears the attacking flag.
		if (isDoingTestAction) {
			rootAnim.SetBool("isAttacking", false);
		}
	}
	
	private void Update()
	{
		if (!isHidden && health.isAlive && currentTarget != null) 
        {				
			Vector3 lookPos = currentTarget.transform.position;
            // Flattening the target's height keeps the turn on the horizontal plane.
            lookPos.y = transform.position.y;
			
			Quaternion rotation = Quaternion.LookRotation(lookPos - transform.position);
			// The turn eases toward the target: with a frame time of 0.02 and lookDamp 3, t is
			// 0.06, so each frame covers 6% of the remaining angle.
			mainRoot.transform.rotation = Quaternion.Slerp(mainRoot.transform.rotation, rotation, Time.deltaTime * lookDamp);
        }
	}
	
	protected override void Die(HealthUpdateInfo info) 
	{
		base.Die(info);
		
		// The collider is turned off so the dead boss no longer takes hits.
		collider.enabled = false;
		rootAnim.SetBool("isDying", true);
	}	
}
