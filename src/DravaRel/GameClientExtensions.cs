/*
 * Holds the logged-in user's profile as read from server JSON, and defines a request that asks the
 * server to generate a pending in-app purchase record. GameClient creates its user type and fills
 * it through PopulateFromJSON from the stored last user data on Init. After a response that
 * updates the user, GameClient stores ConvertToJSON's text back as that last user data.
 */
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;

using DravaRel;
using DravaRel.Requests;

namespace DravaRel
{
	public class GameClientUser : IJSONEncodable, IJSONEntity
	{
		public const int USER_PRIVILEGE_MODERATOR = 3;
		public const int USER_PRIVILEGE_ADVISOR = 2;
		public const int USER_PRIVILEGE_ADMIN = 4;
		public const int USER_PRIVILEGE_DEV = 5;

		#region User Properties
		public string _id { get; private set; }
		public string username { get; private set; }
		public string email { get; private set; }
		public bool contact { get; private set; }
		public MongoDate dateAdded { get; private set; }
		public MongoDate lastUpdate { get; private set; }
		public string facebookId { get; private set; }
		public int privilege = 0;
		public int consecutiveDays { get; private set; }
		public bool dailyReward { get; private set; }


		#endregion
		/// <summary>
		/// Set only by PopulateFromJSON. ConvertToJSON therefore returns null before the first
		/// populate, and afterwards returns the received JSON text rather than the current field
		/// values.
		/// </summary>
		private string originalJson = null;

		/// <summary>
		/// Converts to json.
		/// </summary>
		public string ConvertToJSON ()
		{
			return originalJson;
		}


		/// <summary>
		/// Populates from JSON.
		/// </summary>
		/// <param name='json'>
		/// Json.
		/// </param>
		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			// Keep a copy of the original json.
			originalJson = json.ToString ();

			// now deserialize the object.
			_id = json.GetString ("_id", _id);
			username = json.GetString ("username", username);			
			email = json.GetString ("email", email);
			contact = json.GetBool ("contact", contact);
			// Unlike the other members, the two dates are read with no fallback, so each populate
			// replaces them with whatever Get returns for their keys.
			dateAdded = json.Get<MongoDate> ("dateAdded");
			lastUpdate = json.Get<MongoDate> ("lastUpdate");
			facebookId = json.GetString ("facebookId", facebookId);
            
			privilege = json.GetInt ("privilege", privilege);
			consecutiveDays = json.GetInt ("consecutiveDays", consecutiveDays);
            dailyReward = json.GetBool("dailyReward", dailyReward);
		}

	}
}

namespace Client
{
	public class GeneratePendingIAPRequest : ClientRequest
	{
		public string requestID = null;

		public GeneratePendingIAPRequest (string userId, string productId)
		{
			this.userId = userId;
			this.productId = productId;
		}


		/// <summary>
		/// Gets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		public string userId { get; private set; }

		/// <summary>
		/// Gets the product ID.
		/// </summary>
		/// <value>The product ID.</value>
		public string productId { get; private set; }

		#region implemented abstract members of ClientRequest

		public override void OnResult (AuthWWW.Result result)
		{
			// requestID is read only when the response carries no error. On error it keeps its
			// previous value, which is null for a freshly built request.
			if (result.error == null)
				result.json.Get ("requestID", ref requestID);
		}

		public override string GetCommand ()
		{
			return "common.iap.generate";
		}

		public override void Populate (AuthWWWForm form)
		{
			form.Add ("userId", userId);
			form.Add ("productId", productId);
		}

		#endregion
	}
}
