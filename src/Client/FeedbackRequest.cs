
/*
 * Sends the player's feedback text under "f" and the client version under "v", using a command
 * under the guest prefix.
 */
namespace Client
{
	public class FeedbackRequest : FreezerRequest
	{	
		private string feedback;
		private string version;

		public FeedbackRequest(string feedback, string version)
		{
			this.feedback = feedback;
			this.version = version;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "guest.feedback";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("f", feedback);
			form.Add("v", version);
		}
	}
}
