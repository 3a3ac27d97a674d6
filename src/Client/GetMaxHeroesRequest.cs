/*
 * Sends the getMaxHeroes command with only the base form fields and no arguments of its own.
 */
using UnityEngine;

namespace Client
{
	public class GetMaxHeroesRequest : FreezerRequest
	{	
		public GetMaxHeroesRequest()
		{
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.getMaxHeroes";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);
		}	
	}

}
