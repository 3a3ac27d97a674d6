
/*
 * Replaces the alliance message with the given text, sent under "message" after the base form
 * fields.
 */
namespace Client
{
	public class UpdateMessageAllianceRequest : FreezerRequest
	{	
		private string message;

		public UpdateMessageAllianceRequest(string message)
		{
			this.message = message;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.updateMessage";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("message", message);
		}
	}
}
