using UnityEngine;

using System.Text;
using System;

using DravaRel;
using Ionic.Zlib;
using Client;
using DravaRel.Requests;

namespace DravaRel
{
    /// <summary>
    /// Client for the game server. T is the user type; it is rebuilt from stored JSON on Init and
    /// refreshed from each successful response.
    /// </summary>
    public class GameClient<T> where T:GameClientUser, new()
    {
        #region Error Code Constants
        /// <summary>
        /// This error code means the server is offline.
        /// </summary>
        private const int ErrorCodeOffline = 999;

        /// <summary>
        /// This error code means the user is banned.
        /// </summary>
        private const int ErrorCodeBanned = 998;

        /// <summary>
        /// This error code means the client is out of date.
        /// </summary>
        private const int ErrorCodeOutOfDate = 997;

        /// <summary>
        /// This error code means the user doesn't exist (maybe was deleted since last login).
        /// </summary>
        private const int ErrorCodeNoSuchUser = 996;

        /// <summary>
        /// When the server reports this code, OnNoConnection is raised with the server's
        /// description.
        /// </summary>
        private const int ErrorCodeNoConnection = 900;
        #endregion
        [System.Serializable]
        public enum ServerMode
        {
            Live,
            Staging,
            Development,
            Beta
        }
        /// <summary>
        /// This holds default(T) until Init runs. isFullAccount reads it, so Init must come first.
        /// </summary>
        private T _User = default(T);


        /// <summary>
        /// The main constructor of the GameClient class.
        /// </summary>
        /// <param name='serverHost'>
        /// Server host.
        /// </param>
        /// <param name='mode'>
        /// Server mode.
        /// </param>
        public GameClient (string serverHost, ServerMode mode)
        {
        serverAddress = serverHost;
            serverMode = mode;
        }

        #region Events
        /// <summary>
        /// This event is invoked whenever a login event is received.
        /// </summary>
        public event System.Action OnLogin;

        /// <summary>
        /// This event is invoked whenever a logout event is received.
        /// </summary>
        public event System.Action OnLogout;

        /// <summary>
        /// This event is invoked whenever the server goes offline.
        /// </summary>
        public event System.Action<string> OnServerOffline;

        /// <summary>
        /// This event is invoked whenever the server goes online.
        /// </summary>
        public event System.Action OnServerOnline;

        /// <summary>
        /// This event is invoked whenever the client is out of date with the server.
        /// </summary>
        public event System.Action<string> OnClientOutOfDate;

        /// <summary>
        /// This event is invoked whenever an error occurs while connecting to the server.
        /// </summary>
        public event System.Action<string> OnNoConnection;

        public event System.Action<AuthWWW.Result> OnRequestComplete;
        #endregion

        /// <summary>
        /// The default store (in-memory and offline storage).
        /// </summary>
        public FileKeyStore storage {
            get {
                // The store is fetched on every access. Username, user key and last user data all
                // live in this one PlayerPrefs store.
                return FileKeyStore.Get("GameClient_1", FileKeyStore.StorageType.PlayerPrefs, "STORAGE_KEY_PLACEHOLDER".MD5 ());
            }
        }

        /// <summary>
        /// The username of the user currently logged in.
        /// </summary>
        /// <value>The username.</value>
        public string Username {
            get {
                return storage.GetValue ("username");
            }
            private set {
                storage.SetValue ("username", value);
            }
        }

        /// <summary>
        /// The key used to authenticate the user.
        /// </summary>
        /// <value>The user key.</value>
        private string UserKey {
            get {
                return storage.GetValue ("userKey");
            }
            set {
                storage.SetValue ("userKey", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
        public bool isLoggedIn {
            get {
                // Logged in only means a username is stored, not that the server has accepted it.
                return ! string.IsNullOrEmpty (Username);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is registered (has registered email and password).
        /// </summary>
        /// <value><c>true</c> if this instance is registered; otherwise, <c>false</c>.</value>
        public bool isFullAccount {
            get {
                return ! string.IsNullOrEmpty (_User.email);
            }
        }

        /// <summary>
        /// The user data that was found on the last login.
        /// </summary>
        /// <value>The last user data.</value>
        private string LastUserData {
            get {
                // The "{}" default gives Init an empty object to parse on a first run.
                return storage.GetValue ("lastUserData", "{}");
            }
            set {
                storage.SetValue ("lastUserData", value);
            }
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <value>The user.</value>
        public T User {
            get {
                return _User;
            }
        }

        /// <summary>
        /// The command identifier, incremented with each request.
        /// </summary>
        /// <value>The  command Id</value>
        private int cmdId {
            // The counter is not stored, so it starts at 0 each run and goes back to 0 when a
            // response logs the user out.
            get;
            set;
        }

        /// <summary>
        /// Gets the server time.
        /// </summary>
        /// <value>The server time.</value>
        public MongoDate serverAdjustedUTC {
            get {
                return NTPDate.Now;
            }
        }

        /// <summary>
        /// Secondses until a certain time in the server clock.
        /// </summary>
        /// <returns>The until.</returns>
        /// <param name="date">Date.</param>
        public float SecondsUntil (MongoDate date)
        {
            // The result is positive while the date is still ahead of the server clock. A date 100
            // s ahead gives 100.
            return (date - serverAdjustedUTC).sec;
        }

        /// <summary>
        /// Secondses until a certain time in the server clock.
        /// </summary>
        /// <returns>The until.</returns>
        /// <param name="sec">Seconds.</param>
        public float SecondsUntil (int sec)
        {
            return sec - serverAdjustedUTC.sec;
        }

        public MongoDate ServerToLocal (MongoDate date)
        {
            // Adds the remaining server seconds, rounded, to the local clock. For example, 12.6 s
            // left becomes 13 s after local now.
            return MongoDate.Now.AddSeconds (Mathf.RoundToInt (SecondsUntil (date)));
        }

        /// <summary>
        /// The server address. Do not change this unless you know what you're doing.
        /// You may expose it in the client, though - but it's not trivial to change.
        /// </summary>
        public string serverAddress {
            get;
            private set;
        }

        /// <summary>
        /// The server mode. You can change this to point to a development server if needed.
        /// Make sure to exclude development servers from your release builds.
        /// </summary>
        public ServerMode serverMode {
            get;
            private set;
        }


        /// <summary>
        /// Initialize the play game client instance.
        /// </summary>
        public virtual void Init ()
        {
            // Restores the user from the last stored JSON, so data is available before any
            // response arrives.
            _User = new T ();
            _User.PopulateFromJSON (new JSONWrapper (LastUserData));
        }

        /// <summary>
        /// Raises the login event.
        /// </summary>
        void RaiseLoginEvent ()
        {
            if (OnLogin != null)
                OnLogin ();           
        }

        /// <summary>
        /// Raises the logout event.
        /// </summary>
        void RaiseLogoutEvent ()
        {
            if (OnLogout != null)
                OnLogout ();            
        }

        /// <summary>
        /// Raises the server offline event.
        /// </summary>
        /// <param name='reason'>
        /// The translated reason why the server went offline.
        /// </param>
        void RaiseOfflineEvent (string reason)
        {
            if (OnServerOffline != null)
                OnServerOffline (reason);
        }

        void RaiseOnlineEvent ()
        {
            if (OnServerOnline != null)
                OnServerOnline ();
        }

        void RaiseOutdatedEvent (string message)
        {
            if (OnClientOutOfDate != null)
                OnClientOutOfDate (message);
        }

        void RaiseNoConnectionEvent (string message)
        {
            if (OnNoConnection != null)
                OnNoConnection (message);
        }

        void RaiseOnRequestComplete (AuthWWW.Result result)
        {
            if (OnRequestComplete != null)
                OnRequestComplete (result);
        }

        /// <summary>
        /// Registers a device identifier for receiving notifications.
        /// </summary>
        /// <param name="token">Device token.</param>
        public void RegisterPushToken (string token)
        {
            Send (new PushTokenRequest (token));
        }

        /// <summary>
        /// Called with the prepared web request right before it is sent.
        /// Override to inspect or adjust it.
        /// </summary>
        /// <param name='www'>
        /// Web driver.
        /// </param>
        protected virtual void Send (AuthWWW www)
        {
        }
        //----------------------------------
        // CLIENT REQUEST METHODS
        //----------------------------------

        /// <summary>
        /// Sends the specified request to the Play Game server.
        /// </summary>
        /// <returns>
        /// The send.
        /// </returns>
        /// <param name='request'>
        /// Request.
        /// </param>
        /// <typeparam name='U'>
        /// The request implementation.
        /// </typeparam>
        public void Send<U> (U request) where U : ClientRequest
        {
            Send<U> (request, null);
        }

        /// <summary>
        /// Sends the specified request to the Play Game server.
        /// </summary>
        /// <returns>
        /// The send.
        /// </returns>
        /// <param name='request'>
        /// Request.
        /// </param>
        /// <param name='onComplete'>
        /// A callback that will be invoked once the server responds to the server.
        /// You don't need to call this callback if it doesn't suit you, the client
        /// will automatically call ClientRequest:OnResult when the server responds.
        /// </param>
        /// <typeparam name='U'>
        /// The request implementation.
        /// </typeparam>
        public virtual void Send<U> (U request, System.Action<U, AuthWWW.Result> onComplete) where U : ClientRequest
        {
            // The URL is the server address, "/", the command and "/". The request fills its own
            // fields before cmd and cmdId are added.
            AuthWWW www = new AuthWWW (serverAddress + "/" + request.GetCommand () + "/", GameSettings.instance.buildSettings.projectKey);
            request.Populate (www.form);

            www.form.Add ("cmd", request.GetCommand ());
            // Post-increment means the request carries the current id and the counter moves on.
            // Three sends carry ids 0, 1 and 2, leaving the counter at 3.
            www.form.Add ("cmdId", cmdId++);

            // These fields are only added when a username is stored. The userKey field is the MD5
            // of stored key + username + command, so the stored key itself is not sent and the
            // hash differs per command.
            if (! string.IsNullOrEmpty (Username)) {
                www.form.Add ("username", Username);
                www.form.Add ("userKey", (UserKey + Username + request.GetCommand ()).MD5 ());

            }

            // The hook runs after all fields are added, so an override sees the full form.
            Send (www);

            // Taken after the hook and just before sending. It is passed to NTPDate.Refresh
            // together with the server's time.
            MongoDate requestStartTime = MongoDate.NowUTC;

            www.Send ((AuthWWW.Result result) => {
                // Order matters: the client updates key, user and events first, then the request's
                // OnResult runs, then the caller's callback. Both later steps see the updated
                // state.
                OnRequestResult (request, result, requestStartTime);
                request.OnResult (result);
                if (onComplete != null) {
                    onComplete (request, result);
                }
            }
            );
        }

        /// <summary>
        /// Internal method, do not call or modify!
        /// (Called whenever a HTTP web request is finished).
        /// </summary>
        /// <param name='request'>
        /// The ClientRequest.
        /// </param>
        /// <param name='result'>
        /// ClientResult.
        /// </param>
        void OnRequestResult (ClientRequest request, AuthWWW.Result result, MongoDate requestStartTime)
        {
            // A response with JSON is processed when there is no error or the error is a
            // controlled one. A connection error instead raises OnNoConnection directly.
            if (result.json != null && (result.error == null || result.error.IsControlledError ())) {
                ProcessResult (request, result, requestStartTime);
            } else if (result.error.IsConnectionError ()) {
                // Connection error
                if (OnNoConnection != null) {
                    OnNoConnection ("Lost connection");
                }
            } else {
                Debug.Log ("OnRequestResult - O SHIT");
            }
        }

        //---------------------------------
        // THE RESULT PROCESSING
        //---------------------------------

        /// <summary>
        /// Client call Log out, this function useful when developer provides Log out functionality.
        /// </summary>
        public void Logout ()
        {
            Debug.Log ("Logout - isLoggedIn:" + isLoggedIn.ToString());
            // Returns early when not logged in, so the logout event is not raised twice.
            if (!isLoggedIn)
                return;
            
            // Credentials are cleared and the user replaced before the store is deleted. The
            // logout event is raised last.
            Username = string.Empty;
            UserKey = string.Empty;
            _User = new T ();
            storage.Delete ();
            RaiseLogoutEvent ();
        }

         
        /// <summary>
        /// Process the result.
        /// </summary>
        /// <param name='request'>
        /// Request.
        /// </param>
        /// <param name='result'>
        /// Result.
        /// </param>
        protected virtual void ProcessResult (ClientRequest request, AuthWWW.Result result, MongoDate requestStartTime)
        {
            JSONWrapper json = result.json;
            string prevUsername = Username;
            MongoDate serverTime = json.Get<MongoDate> ("serverTime");

            if (serverTime != null) {
                // The request start time lets the server time be matched against the local send
                // time.
                NTPDate.Refresh (requestStartTime, serverTime);
            } else {
               
            }

            // Now update our stored UserKey (used as authentication)
            // This is a deal between both the server and client. If this sequence is wrong,
            // then the server will ignore the request, even if it's going to send a response.
            UserKey = json.GetString ("userKey", UserKey);

            // See if the command ID is correct (if it's not something
            // went wrong in the serialization and we should completely ignore
            // the result.
            if (json.GetInt ("cmdId", cmdId) <= cmdId) {
        // Check if the server has reported an error.
        AuthWWW.ErrorResponse error = result.error;

                // This branch is only reached when the response's cmdId is not ahead of the local
                // counter. The counter was bumped on send, so a reply to id 4 is checked against 5
                // and accepted. A missing cmdId defaults to the counter and also passes.
                if (error != null) {
            Debug.Log("---error.code:" + error.code);
                    // Only these four codes trigger something. Any other error code raises no
                    // specific event.
                    if (error.code == ErrorCodeOffline)
                        RaiseOfflineEvent (error.desc);
                    else if (error.code == ErrorCodeOutOfDate)
                        RaiseOutdatedEvent (error.desc);
                    else if (error.code == ErrorCodeNoConnection)
                        RaiseNoConnectionEvent (error.desc);
          else if (error.code == ErrorCodeNoSuchUser)
            Logout ();
                } else {
                    // Every error-free response counts as the server being online, so this event
                    // is raised repeatedly.
                    RaiseOnlineEvent ();

                    // Setup the username
                    if (! isLoggedIn)
                        Username = json.GetString ("username", Username);

                    // Populate current user based on JSON object
                    if (json.Get<T> ("user", ref _User))
                        LastUserData = _User.ConvertToJSON ();

           

                    // Compared with the username from before this response. Becoming empty resets
                    // cmdId to 0 and raises logout only if there was a name before.
                    if (Username != prevUsername) {
                        if (string.IsNullOrEmpty (Username)) {
                            if (!string.IsNullOrEmpty (prevUsername))
                                RaiseLogoutEvent ();
                            cmdId = 0;
                        } else
                            RaiseLoginEvent ();
                    }
                }

                // Raised for error responses too, but not when the cmdId check fails.
                RaiseOnRequestComplete (result);
            } else {
                // Invalid cmdId
        
            } 
            // Saved in every case, including a failed cmdId check, because the user key was
            // already updated above.
            storage.Save ();
        }
    }
}
