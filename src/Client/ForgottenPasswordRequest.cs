
/*
 * Starts the forgotten-password flow as a guest command, sending the given email address under
 * "forgotEmail".
 */
namespace Client
{
	public class ForgottenPasswordRequest : FreezerRequest
	{	
		private string email;
		
		public ForgottenPasswordRequest(string email)
		{
			this.email = email;		
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "guest.forgotPassword";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("forgotEmail", email);
		}
	}
}
