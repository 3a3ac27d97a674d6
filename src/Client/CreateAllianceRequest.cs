/*
 * Sends game.alliance.create with the name, description and registration type as form fields,
 * after the base FreezerRequest sync fields; the reply is not handled here.
 */
using DravaRel;

namespace Client
{
	public class CreateAllianceRequest : FreezerRequest
	{
		private string name;
		private string description;
		private Client.Data.Codex.Alliance.RegistrationType regType;
		
		public CreateAllianceRequest(string name, string description, Client.Data.Codex.Alliance.RegistrationType regType)
		{
			this.name = name;
			this.description = description;
			this.regType = regType;
		}
		
		public override void OnResult (AuthWWW.Result result)
		{
		}
		
		public override string GetCommand ()
		{
			return "game.alliance.create";
		}
		
		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			form.Add ("name", name);
			form.Add ("description", description);
			// The enum is sent as its member name through ToString, not as its numeric value.
			form.Add ("type", regType.ToString ());
		}
	}
}
