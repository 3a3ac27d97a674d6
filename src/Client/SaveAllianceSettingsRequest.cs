
/*
 * Saves alliance settings, sending the alliance id under "id" and the registration-type string
 * under "rT" after the base fields.
 */
namespace Client
{
	public class SaveAllianceSettingsRequest : FreezerRequest
	{	
		private string allianceId;
		private string regType;

		public SaveAllianceSettingsRequest(string allianceId, string regType)
		{
			this.allianceId = allianceId;
			this.regType = regType;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.alliance.save";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("id", allianceId);
			form.Add("rT", regType);
		}
	}
}
