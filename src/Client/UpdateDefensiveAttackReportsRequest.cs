/*
 * Updates defensive attack reports by sending the given ids as one JSON array under "ids" after
 * the base fields.
 */
using System.Collections;
using System.Collections.Generic;

namespace Client
{
	public class UpdateDefensiveAttackReportsRequest : FreezerRequest
	{	
		private List<string> ids;
		
		public UpdateDefensiveAttackReportsRequest(List<string> ids)
		{
			this.ids = ids;
		}

		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.defensiveAttackReports.update";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			// Ids "x" and "y" are sent as ["x","y"]; a null list throws in the loop.
			ArrayList arIds = new ArrayList();
			foreach(string key in ids)
			{
				arIds.Add(key);
			}
			
			form.Add("ids", MiniJSON.jsonEncode(arIds));
		}
	}
}
