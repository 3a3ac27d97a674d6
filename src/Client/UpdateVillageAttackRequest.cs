/*
 * Sends an interim update for a village attack: the report id under "rId", plus the attacker's and
 * defender's killed troops as separate JSON texts.
 */
using System.Collections.Generic;

namespace Client
{
	public class UpdateVillageAttackRequest : FreezerRequest
	{	
		private string reportId;
		
		/// <summary>
		/// The initial empty lists are always replaced by the constructor arguments, so a null
		/// argument reaches Populate as null.
		/// </summary>
		private List<UnitIndDef> attTroopsKilled = new List<UnitIndDef>();
		private List<UnitIndDef> defTroopsKilled = new List<UnitIndDef>();
		
		public UpdateVillageAttackRequest(string reportId, List<UnitIndDef> attTroopsKilled, List<UnitIndDef> defTroopsKilled)
		{
			this.reportId = reportId;
			this.attTroopsKilled = attTroopsKilled;
			this.defTroopsKilled = defTroopsKilled;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.updateVillageAttack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			form.Add("rId", reportId);
			
			// The same keys and encoding as CompleteVillageAttackRequest, but without the raid and
			// retreat flags.
			JSONWrapper atj = new JSONWrapper();
			atj.Put<UnitIndDef>("aTK", attTroopsKilled);
			form.Add("aTK", atj.ConvertToJSON());

			JSONWrapper dtj = new JSONWrapper();
			dtj.Put<UnitIndDef>("dTK", defTroopsKilled);
			form.Add("dTK", dtj.ConvertToJSON());
		}
	}
}
