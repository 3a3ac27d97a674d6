
/*
 * Sends the alliance selectJoinGuilds command with no fields of its own, so the form holds only
 * what the base Populate adds.
 */
namespace Client
{
	public class AllianceSelectJoinGuildsRequest : FreezerRequest
	{	
		public AllianceSelectJoinGuildsRequest()
		{
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.selectJoinGuilds";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
		}
	}
}
