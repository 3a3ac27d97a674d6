
/*
 * Archives one mail item by sending the id given to the constructor under "id", after the base
 * form fields.
 */
namespace Client
{
	public class ArchiveMailRequest : FreezerRequest
	{	
		private string mailId;
		
		public ArchiveMailRequest(string mailId)
		{
			this.mailId = mailId;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.mail.archive";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", mailId);
		}
	}
}
