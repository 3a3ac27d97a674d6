/*
 * Thorn wall that hits back. Each physical hit it takes from a character costs the attacker the
 * wall's counter damage and, when GetPoison returns an effect, poisons it. Level stats set the
 * counter damage, and the health-update handler applies it.
 */
using UnityEngine;
using Client.Data.Codex;

public class ThornWall : Attacker {

	float attackDamage = 0;

	public Material mainMaterial;
	
	public override void SetHexEntity(HexEntity hexEntity)
	{
		base.SetHexEntity(hexEntity);
		
		mainMaterial.SetTexture("_MainTex", Resources.Load("ThornWall" + (team.faction == FactionType.CORRUPTED ? "_Corrupted" : string.Empty)) as Texture2D);
	}

	protected override void ApplyLevel ()
	{
		//Apply defender level to model
		base.ApplyLevel ();
		
		// Counter damage is the CounterDamage stat's amount1 plus its extra, taken from the level
		// stats with boosts and proximity bonus merged in, so 8 and 1 give 9.
		var combinedStats = GenericStat.DuplicateAndApplyBoosts (level.stats, (def as PlaceableDef).boosts, (def as PlaceableDef).proximityBonus);
		var attackDamageStat = combinedStats.Find (obj => obj.type == GenericStat.Type.CounterDamage);
		attackDamage = attackDamageStat.amount1 + attackDamageStat.GetExtra ();
		RefreshModel ();
	}

	protected override void HandleOnHealthUpdated (int health, float percent, HealthUpdateInfo info)
	{
		base.HandleOnHealthUpdated (health, percent, info);

		//Only melee attacks (against walls) do any damage
		if (info.type == HealthUpdateType.DEPLETE 
	     && info.damageType == HealthDamageType.PHYSICAL 
	     && info.sourceType == HealthDamageSource.CHARACTER)
		{
			var poison = GetPoison ();
			if (poison != null && info.source is Character) {
				(info.source as Character).ApplyEffect (poison);
			}
			
			// The reply is NATURE damage, so if it reaches another ThornWall it fails the PHYSICAL
			// test and no counter loop starts.
			info.source.health.Deplete (new HealthUpdateInfo {
				amount = attackDamage,
				source = this,
				damageType = HealthDamageType.NATURE
			});
		}
	}
}
