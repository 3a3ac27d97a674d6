/*
 * Defines two requests that GameClient.Send wraps with the command name, command id and login
 * fields. One logs the user out; the other registers a device push token and is sent by
 * GameClient.RegisterPushToken.
 */
using System.Security.Cryptography;

using UnityEngine;

namespace DravaRel.Requests
{
	public class LogoutRequest : Client.FreezerRequest
	{
		public LogoutRequest () : base ()
		{
		}
		#region implemented abstract members of ClientRequest

		/// <summary>
		/// Does not call base.Populate, so the form holds only the fields that GameClient.Send
		/// adds.
		/// </summary>
		public override void Populate (AuthWWWForm form)
		{
            
		}
	
		public override void OnResult (AuthWWW.Result result)
		{
						
		}

		public override string GetCommand ()
		{
			return "common.user.logout";
		}

		#endregion
	}

    public class PushTokenRequest : Client.FreezerRequest
    {
        
		private readonly string token = string.Empty;

		public PushTokenRequest (string token)
        {
			this.token = token;
        }
        #region implemented abstract members of ClientRequest

        public override void Populate (AuthWWWForm form)
        {
            base.Populate (form);
            form.Add ("token", token);
        }
    
        public override void OnResult (AuthWWW.Result result)
        {
                        
        }

        public override string GetCommand ()
        {
            return "common.user.pushtoken";
        }

        #endregion
    }
}
