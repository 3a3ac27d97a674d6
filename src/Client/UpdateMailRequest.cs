/*
 * Updates one mail item by sending it as JSON text under "mail", after logging its id.
 */
using UnityEngine;

namespace Client
{
	public class UpdateMailRequest : FreezerRequest
	{	
		private Data.Mail mail;
		
		public UpdateMailRequest(Data.Mail mail)
		{
			this.mail = mail;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.mail.update";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			// Reads mail._id, so a null mail throws here, before the form field is added.
			Debug.Log("---mail._id:" + mail._id);
			form.Add("mail", mail.ConvertToJSON());
		}
	}
}
