/*
 * Redeems a gift pack item with a seed and an optional expedition: Populate always sends "t" and
 * "s", and adds "exp" as JSON text only when an expedition was given.
 */
using UnityEngine;
using Client.Data;

namespace Client
{
	public class RedeemGiftPackRequest : FreezerRequest
	{	
		private int itemId;
		private int seed;
		private ExpeditionDef exp;

		public RedeemGiftPackRequest(int itemId, int seed, ExpeditionDef exp = null)
		{
			this.itemId = itemId;
			this.seed = seed;
			this.exp = exp;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.redeemGiftPack";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("t", itemId);
			form.Add("s", seed);
			// With the default null expedition, the "exp" field is left out of the form entirely.
			if (exp != null)
			{
				form.Add("exp", exp.ConvertToJSON());
			}
		}
	}
}
