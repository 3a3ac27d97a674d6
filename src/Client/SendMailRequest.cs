/*
 * Sends mail to a recipient, with "t" for the recipient and "m" for the text, plus an optional
 * attached item.
 */
using Client.Data;

namespace Client
{
	public class SendMailRequest : FreezerRequest
	{	
		private string to;
		private string message;
		private ItemDef itemDef;
		
		public SendMailRequest(string to, string message, ItemDef itemDef)
		{
			this.to = to;
			this.message = message;
			this.itemDef = itemDef;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.mail.send";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("t", to);
			form.Add("m", message);
			
			// Without an item, no "i" field is added; with one, the item is sent as its own JSON
			// text.
			if(itemDef != null)
				form.Add("i", itemDef.ConvertToJSON());
		}
	}
}
