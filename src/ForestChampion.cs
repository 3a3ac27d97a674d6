/*
 * Runs a hammer-wielding character whose strike damages every nearby opponent. ApplyLevel and
 * RefreshModel rebuild the hammer from the weapon stat and attach it to the right hand. Attack
 * start and stop set and clear the hammer's animator bool. The damage comes from the
 * TriggerDealAttackAnim animation event. Damage falls off linearly with distance from the strike
 * point, and in camp raids each hit can be flagged as a kill shot. The attention trigger is
 * switched on and off together with the attack.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class ForestChampion : Character {

	private HammerInfo hammerInfo;
	
	public Hammer hammer;
	private Hammer.AttackType hammerAttackType;	

	public AttentionTrigger attentionTrigger;
	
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
	
	public override void EnableAttack ()
	{
		base.EnableAttack ();
		
		attentionTrigger.gameObject.SetActive(true);
	}

	public override void DisableAttack ()
	{
		base.DisableAttack ();
		
		attentionTrigger.gameObject.SetActive(false);
	}

	protected void GenerateWeapon()
	{
		if (hammer != null)
		{
			// The old hammer is destroyed first, so refreshing does not leave two hammers.
			GameObject.Destroy(hammer.gameObject);			
		}
		
		
		ItemDef itemDef = new ItemDef();
		itemDef.itemId = (int)level.GetStat(GenericStat.Type.Weapon).amount1;
		// The item definition is built from the weapon stat's amount1, truncated to int. The same
		// definition initialises the hammer.
		hammerInfo = itemDef.GetInfo() as HammerInfo;
		
		hammer = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Hammers/" + hammerInfo.model), Vector3.zero, Quaternion.identity)).GetComponent<Hammer>();
		hammer.Init(itemDef);
		
		hammer.gameObject.transform.parent = rightHand;
		hammer.gameObject.transform.localPosition = Vector3.zero;
		hammer.gameObject.transform.localRotation = Quaternion.identity;
		hammer.gameObject.transform.localScale = Vector3.one;
	}
	
	protected override bool StartAttack(Attackable target)
	{
		bool result = base.StartAttack(target);
		
		if (result)
		{
			// Animation speed is randomised between 0.4 and 0.6. StopAttack resets it to 1.0.
			anim.speed = 0.4f + Random.Range(0,0.2f);			
			anim.SetBool(hammer.GetAttackName(hammerAttackType),true);					
		}
		
		return result;
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		anim.speed = 1.0f;
		anim.SetBool(hammer.GetAttackName(hammerAttackType),false);
	}



    private bool CalculateKillShot(Attackable enemy)
    {
		// Kill shots are only possible in camp raid mode. Everywhere else this returns false.
		if (GameSceneManager.instance.mode == GameMode.CAMP_RAID)
		{
            float killShotChance = 0;

            // Probably a faster way to do this but performing a bunch of "is" is fine I think.

            if (enemy is ForestSoldier) 
            {
                killShotChance = CodexGeneral.instance.killShotChance_C_S;
            } 
            else if (enemy is ForestArcher) 
            {
                killShotChance = CodexGeneral.instance.killShotChance_C_A;
            } 
            else if (enemy is ForestMage) 
            {
                killShotChance = CodexGeneral.instance.killShotChance_C_M;
            } 
            else if (enemy is ForestChampion) 
            {
                killShotChance = CodexGeneral.instance.killShotChance_C_C;
            }

            // The chance is compared in thousandths against an integer roll from 0 to 999. For
            // example, a chance of 0.05 succeeds on rolls 0 to 49, which is 50 in 1000. Unlisted
            // enemy types keep a chance of 0 and never succeed.
            if (Random.Range(0, 1000) < killShotChance * 1000.0f) 
            {
                return true;
            }

		}

        return false;
    }

	protected override void TriggerDealAttackAnim()
	{
        float damage = hammer.GetDamage();

		HexVector centerHex;
		List<HexVector> hexes;
		
		if (team.type == TeamType.OFFENCE)
		{			
			centerHex = HexGrid.GetHexVectorAtLocation(transform.position + (transform.forward * 1.3f),Space.World);			

			hexes = new List<HexVector>();
			hexes.Add(centerHex);
			hexes.AddRange(centerHex.GetNeighbouringHexes());
		}
		
		List<Collider> nearbyEnemies = new List<Collider>();
		
		// Offence strikes defensive colliders and defence strikes offensive ones. Any other team
		// type leaves the list empty, so no damage is dealt.
		if (team.type == TeamType.OFFENCE)
		{
			nearbyEnemies.AddRange(GameSceneManager.instance.defensiveColliders);
		}
		else if (team.type == TeamType.DEFENCE)
		{
			nearbyEnemies.AddRange(GameSceneManager.instance.offensiveColliders);
		}
		
		foreach (Collider current in nearbyEnemies)
		{
			float dist = Vector3.Distance(hammer.strikePosition.position,current.gameObject.transform.position);
			if (dist < 4.5)
			{
				// Example: a collider 1.5 units from the strike point takes 1 - 1.5/4.5 = 0.667 of
				// the damage, so 30 becomes 20.
				float damageFactor = 1-(dist/4.5f);

                // The Attackable is looked up on the collider's object and its children.
                Attackable targetTarget = current.GetComponentInChildren<Attackable>();

                HealthUpdateInfo info = new HealthUpdateInfo();
                info.sourceType = HealthDamageSource.OTHER;
                info.source = this;
                info.amount = damage * damageFactor;
                info.isKillShot = this.CalculateKillShot(targetTarget);

                targetTarget.health.Deplete(info);
			}
		}
		
		// The strike effect spawns whether or not anything was hit.
		Spawner2.Spawn(hammer.strikeEffect, hammer.strikePosition.position, Quaternion.identity);
	}

	protected override Texture2D GetExistingBodyTexture ()
	{
		// The champion uses no cached body texture, and the setter and outfit generation below do
		// nothing.
		return null;
	}
	protected override void SetExistingBodyTexture (Texture2D texture)
	{
	}
	protected override void GenerateOutfit ()
	{
	}
}
