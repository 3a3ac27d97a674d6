/*
 * Submits an in-app purchase receipt with the user id, purchase type and reason, and always flags
 * "billingV3". PurchaseInfo is a serializable record of one purchase that PopulateFromJSON fills
 * from JSON and ConvertToJSON writes back. Neither of those methods reads or writes lastAttempt.
 */
using System;
using Client.Data;

namespace Client
{
	public class PurchaseRequest : FreezerRequest
	{
		public string type;
		private string userId;
		private string receipt;
		private string reason;
		public PurchaseState state = new PurchaseState();
		
		public PurchaseRequest(string userId, string type, string receipt, string reason)
		{
			this.userId = userId;
			this.type = type;
			this.receipt = receipt;
			this.reason = reason;
		}
		
		public override string GetCommand()
		{
			return "common.iap.purchase";
		}

		public override void Populate (AuthWWWForm form)
		{
			base.Populate (form);

			form.Add("userId", userId);
			form.Add("type", type);
			form.Add("receipt", receipt);
			form.Add("reason", reason);
			// Sent as the fixed string "true" on every purchase, not as a bool.
			form.Add("billingV3", "true");
		}
		
		/// <summary>
		/// Unlike the empty OnResult overrides in the sibling requests, this one hands the result
		/// to the base class.
		/// </summary>
		public override void OnResult(AuthWWW.Result result)
		{
			base.OnResult(result);
		}
		
		[System.Serializable]
		public class PurchaseInfo : IJSONEncodable, IJSONEntity
		{
			public decimal price;
			public bool redeemed;
			public bool valid;
			public int attempts;
			public string userid = string.Empty;
			public string type = string.Empty;
			public string receipt = string.Empty;
			public string reason = string.Empty;
			public string currencyCode = string.Empty;
			/// <summary>
			/// Defaults to ten minutes before the object is created, in local time.
			/// </summary>
			public DateTime lastAttempt = DateTime.Now - TimeSpan.FromMinutes(10);
			
			public PurchaseInfo(string userid, string type, string receipt) 
			{
				this.userid=userid; 
				this.type=type; 
				this.receipt=receipt;
			}
			
			/// <summary>
			/// Chains to the three-argument constructor, so receipt becomes null rather than
			/// keeping its empty-string default.
			/// </summary>
			public PurchaseInfo(string userid, string type) : this(userid, type, null) {}
			
			public PurchaseInfo(){}
			
			/// <summary>
			/// Reads nine keys into the matching fields by reference; lastAttempt is not among
			/// them.
			/// </summary>
			public void PopulateFromJSON(JSONWrapper json)
			{
				json.Get("userid", ref userid);
				json.Get("type", ref type);
				json.Get("receipt", ref receipt);
				json.Get("redeemed", ref redeemed);
				json.Get("valid", ref valid);
				json.Get("attempts", ref attempts);
				json.Get("reason", ref reason);
				json.Get("price", ref price);
				json.Get("currencyCode", ref currencyCode);
			}
			
			public string ConvertToJSON()
			{
				// attempts is a bare number, price a quoted string and the flags bare true or
				// false; for example, attempts 2, price 5 and redeemed true give "attempts":2 …
				// "price":"5" … "redeemed":true.
				return "{\"attempts\":"+this.attempts+",\"userid\":\""+this.userid+"\",\"type\":\""+this.type+"\",\"reason\":\""+this.reason+"\",\"price\":\""+this.price+"\",\"currencyCode\":\""+this.currencyCode+"\",\"receipt\":\""+this.receipt+"\",\"redeemed\":"+((this.redeemed)?"true":"false")+", \"valid\":"+((this.valid)?"true":"false")+"}";
			}
		}
	}
}
