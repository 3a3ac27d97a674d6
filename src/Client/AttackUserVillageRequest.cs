
/*
 * Starts an attack on another user's village: Populate sends the target user id under "u" and the
 * attacker level under "aL", both after the base fields.
 */
namespace Client
{
	public class AttackUserVillageRequest : FreezerRequest
	{	
		public string userId;
		public int attackerLevel;

		public AttackUserVillageRequest(string userId, int attackerLevel)
		{
			this.userId = userId;
			this.attackerLevel = attackerLevel;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.attackUserVillage";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("u", userId);
			
			form.Add("aL", attackerLevel);
		}
	}
}
