/*
 * Starts a PvP attack on a user in a region. Populate sends the target, region, bundle version,
 * attempt count and revenge flag, then the attacker level and the hero as JSON text.
 */
using UnityEngine;

namespace Client
{
	public class StartPvPAttackRequest : FreezerRequest
	{
		public string userId;
		private string region;
		private int versionBundle;
		private int attemptCount;
		private bool isRevenge;
		
		private int attackerLevel;
		private HeroInstanceDef heroInstanceDef;
		
		public StartPvPAttackRequest(string userId, string region, int versionBundle, int attemptCount, bool isRevenge, int attackerLevel, HeroInstanceDef heroInstanceDef)
		{
			this.userId = userId;
			this.region = region;
			this.versionBundle = versionBundle;
			this.attemptCount = attemptCount;
			this.isRevenge = isRevenge;
			
			this.attackerLevel = attackerLevel;
			this.heroInstanceDef = heroInstanceDef;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.startPvPAttack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			// The target id goes under "uid" here, not the "u" key that AttackUserVillageRequest
			// and CompleteAttackRequest use.
			form.Add("uid", userId);
			form.Add("r", region);
			form.Add("vB", versionBundle);
			form.Add("aC", attemptCount);
			form.Add("iR", isRevenge);
			
			form.Add("aL", attackerLevel);
			// heroInstanceDef must be non-null, since ConvertToJSON is called on it.
			form.Add("hD", heroInstanceDef.ConvertToJSON());
		}
	}
}
