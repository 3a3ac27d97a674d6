/*
 * Reports another player by name; the stored username is sent under the key "user".
 */
using Client.Data;

namespace Client
{
	public class ReportUserRequest : FreezerRequest
	{	
		private string username;
		
		public ReportUserRequest(string username)
		{
			this.username = username;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.reportUser";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("user", username);
		}
	}
}
