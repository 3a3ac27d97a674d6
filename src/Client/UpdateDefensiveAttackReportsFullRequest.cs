/*
 * Updates defensive attack reports using two id lists, "hCids" and "sRids". Each list is copied
 * into an ArrayList and sent as a MiniJSON array.
 */
using System.Collections;
using System.Collections.Generic;

namespace Client
{
	public class UpdateDefensiveAttackReportsFullRequest : FreezerRequest
	{	
		private List<string> hCids;
		private List<string> sRids;
		
		public UpdateDefensiveAttackReportsFullRequest(List<string> hCids, List<string> sRids)
		{
			this.hCids = hCids;
			this.sRids = sRids;
		}

		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.defensiveAttackReports.updateFull";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
			
			// An empty list goes out as [], and a null list throws in the loop before any id field
			// is added.
			ArrayList arHCids = new ArrayList();
			foreach(string key in hCids)
			{
				arHCids.Add(key);
			}
			
			form.Add("hCids", MiniJSON.jsonEncode(arHCids));
			
			ArrayList arSRids = new ArrayList();
			foreach(string key in sRids)
			{
				arSRids.Add(key);
			}
			
			form.Add("sRids", MiniJSON.jsonEncode(arSRids));
		}
	}
}
