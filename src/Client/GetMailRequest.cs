
/*
 * Requests mail items, sending the wanted count under "count" after the base form fields.
 */
namespace Client
{
	public class GetMailRequest : FreezerRequest
	{	
		public int count;
		
		public GetMailRequest(int count)
		{
			this.count = count;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.mail";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("count", count);
		}
	}
}
