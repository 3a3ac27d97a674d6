/*
 * Finishes a village attack: the report id and the raid and retreat flags go in as plain fields,
 * and the attacker's and defender's killed troops are each turned into JSON text through their own
 * JSONWrapper.
 */
using System.Collections.Generic;

namespace Client
{
	public class CompleteVillageAttackRequest : FreezerRequest
	{	
		private string reportId;
		
		/// <summary>
		/// The initial empty lists are always replaced by the constructor arguments, so a null
		/// argument reaches Populate as null.
		/// </summary>
		private List<UnitIndDef> attTroopsKilled = new List<UnitIndDef>();
		private List<UnitIndDef> defTroopsKilled = new List<UnitIndDef>();
		
		private bool wasRaided;
		private bool isRetreated;
		
		public CompleteVillageAttackRequest(string reportId, bool wasRaided, bool isRetreated, List<UnitIndDef> attTroopsKilled, List<UnitIndDef> defTroopsKilled)
		{
			this.reportId = reportId;
			this.wasRaided = wasRaided;
			this.isRetreated = isRetreated;
			
			this.attTroopsKilled = attTroopsKilled;
			this.defTroopsKilled = defTroopsKilled;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.completeVillageAttack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			form.Add("rId", reportId);
			form.Add("wR", wasRaided);
			form.Add("iR", isRetreated);
			
			// The JSON key and the form key are the same ("aTK", "dTK"), matching
			// UpdateVillageAttackRequest.
			JSONWrapper atj = new JSONWrapper();
			atj.Put<UnitIndDef>("aTK", attTroopsKilled);
			form.Add("aTK", atj.ConvertToJSON());

			JSONWrapper dtj = new JSONWrapper();
			dtj.Put<UnitIndDef>("dTK", defTroopsKilled);
			form.Add("dTK", dtj.ConvertToJSON());
		}
	}
}
