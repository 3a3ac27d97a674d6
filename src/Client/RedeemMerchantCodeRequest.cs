
/*
 * Redeems a merchant code, sending the code text under "c" after the base form fields.
 */
namespace Client
{
	public class RedeemMerchantCodeRequest : FreezerRequest
	{	
		private string code;
		
		public RedeemMerchantCodeRequest(string code)
		{
			this.code = code;
		}
		
		public override void OnResult(AuthWWW.Result result)
		{}
		
		public override string GetCommand()
		{
			return "game.redeemMerchantCode";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("c", code);
		}
	}
}
