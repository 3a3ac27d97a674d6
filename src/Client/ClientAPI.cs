/*
 * Request classes for the client's server calls. Each one stores its constructor arguments, names
 * its command through GetCommand, and in Populate lets the base class fill the form before adding
 * its own fields. zzz_FreezerRequest is a standalone ping request that adds only the sync ids that
 * have been set.
 */
namespace Client
{
	/// <summary>
	/// Holds a username and password and posts them under loginUsername and loginPassword.
	/// </summary>
	public class LoginRequest : FreezerRequest
	{
		private string username;
		private string password;
		public LoginRequest (string username, string password)
		{
			this.username = username;
			this.password = password;
		}
		public override void OnResult (AuthWWW.Result result)
		{
            
        }
        public override string GetCommand()
        {
            return "guest.login";
        }
        /// <summary>
        /// Base fields are added before the credentials, so the form carries both.
        /// </summary>
        public override void Populate(AuthWWWForm form)
		{
			base.Populate(form);
			form.Add ("loginUsername", this.username);
			form.Add ("loginPassword", this.password);
        }
    }

	/// <summary>
	/// Same shape as LoginRequest, but it posts email and password fields for the game.registerFull
	/// command.
	/// </summary>
	public class RegisterFullRequest : FreezerRequest
	{
        private string email;
        private string password;
        public RegisterFullRequest(string email, string password)
        {
            this.email = email;
            this.password = password;
        }
        public override void OnResult(AuthWWW.Result result)
        {
            
        }
        public override string GetCommand()
        {
            return "game.registerFull";
        }
        public override void Populate(AuthWWWForm form)
        {
            base.Populate(form);
            form.Add("email", this.email);
            form.Add("password", this.password);
        }
    }

	public class RegisterRequest : FreezerRequest
	{
		private string username;
        private FreezerUserData3 userData3;
        public RegisterRequest (string username, FreezerUserData3 userData3)
		{
			this.username = username;
			this.userData3 = userData3;
		}
		public override void OnResult (AuthWWW.Result result)
		{
            
        }
        public override string GetCommand()
        {
            return "guest.register";
        }
        public override void Populate(AuthWWWForm form)
		{
			base.Populate(form);
			form.Add ("username", this.username);
            // The user data is encoded to a JSON string only when Populate runs, not in the
            // constructor.
            form.Add("userData3", this.userData3.ConvertToJSON());
			// The build version and test group id come from the GameSettings singleton and are
			// read when the form is filled.
			form.Add ("v", GameSettings.instance.buildSettings.version);
			form.Add ("tG", GameSettings.instance.definition.ixveroTestGroupID.ToString());
        }
    }

	/// <summary>
	/// Sends a username, a name and a data string unchanged, under the same field names.
	/// </summary>
	public class SendLocationRequest : FreezerRequest
	{
		private string username;
		private string name;
		private string data;
		public SendLocationRequest (string username, string name, string data)
		{
			this.username = username;
			this.name = name;
			this.data = data;
		}
		public override void OnResult (AuthWWW.Result result)
		{
            
        }
        public override string GetCommand()
        {
            return "guest.sendLocation";
        }
        public override void Populate(AuthWWWForm form)
		{
			base.Populate(form);
			form.Add ("username", this.username);
			form.Add ("name", this.name);
			form.Add ("data", this.data);
        }
    }

	/// <summary>
	/// Reports a client error to the server together with its version and stack text.
	/// </summary>
	public class LogErrorRequest : FreezerRequest
	{
		private string version;
		private string error;
		private string stack;
		public LogErrorRequest (string version, string error, string stack)
		{
			this.version = version;
			this.error = error;
			this.stack = stack;
		}
		public override void OnResult (AuthWWW.Result result)
		{ }
        public override string GetCommand()
        {
            return "guest.logError";
        }
        public override void Populate(AuthWWWForm form)
		{
			base.Populate(form);
			form.Add ("version", this.version);
			form.Add ("error", this.error);
			form.Add ("stack", this.stack);
        }
    }

	/// <summary>
	/// Derives from DravaRel.ClientRequest directly rather than from FreezerRequest.
	/// </summary>
	public class zzz_FreezerRequest : DravaRel.ClientRequest
	{
		public zzz_FreezerUserData userData;
		/// <summary>
		/// A value of -1 marks an id as unset; Populate sends only ids of 0 or more.
		/// </summary>
		public int userDataSyncId = -1;
		public int userDataClientSyncId = -1;
		public int userDataServerSyncId = -1;
		public int defASyncId = -1;
		public int defBSyncId = -1;
		public int defCSyncId = -1;
		public int defDSyncId = -1;

		public zzz_FreezerRequest ()
		{
			if (ClientManager.client.isLoggedIn)
			{
			}
		}

		/// <summary>
		/// With every id left at -1 this adds no fields. With userDataSyncId 3 and defASyncId 0 it
		/// adds syncId=3 and dA=0.
		/// </summary>
		public override void Populate(AuthWWWForm form)
		{
			if (this.userDataSyncId > -1)
			{
				form.Add ("syncId", this.userDataSyncId);
			}
			if (this.defASyncId > -1)
			{
				form.Add ("dA", this.defASyncId);
			}
			if (this.defBSyncId > -1)
			{
				form.Add ("dB", this.defBSyncId);
			}
			if (this.defCSyncId > -1)
			{
				form.Add ("dC", this.defCSyncId);
			}
			if (this.defDSyncId > -1)
			{
				form.Add ("dD", this.defDSyncId);
			}
		}

		public override void OnResult (AuthWWW.Result result)
		{
			if (result.error == null)
			{
			}
		}

		public override string GetCommand()
		{
			return "guest.ping";
		}
	}
}
