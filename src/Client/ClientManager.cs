using UnityEngine;
using System.Collections;

namespace Client
{
	/// <summary>
	/// Holds the game's client for every scene: runs its per-frame and per-second updates (timers, the
	/// ping that syncs user data, expedition completion), and shows the offline, out-of-date and
	/// no-connection screens when the client reports them.
	/// </summary>
	public class ClientManager : MonoBehaviour
	{
		public const float interval = 1f;

		public static FreezerClient client { get; private set; }
		public static ClientManager instance { get; private set; }
		public static bool isOffline { get; private set; }

		private static string offlineMessage = string.Empty;
		private static bool hasLostConnection;
		private static bool canShowNoConnection;

		/// <summary>
		/// Each call subscribes the handlers again, so repeating Init with the same client runs
		/// every handler twice per event.
		/// </summary>
		public static void Init (FreezerClient newClient)
		{
			client = newClient;
			client.OnServerOffline += HandleServerOffline;
			client.OnServerOnline += HandleServerOnline;
			client.OnClientOutOfDate += HandleClientOutOfDate;
			client.OnNoConnection += HandleNoConnection;
			client.Init ();

			// Only the first call creates the host object. It survives scene loads, and later
			// calls reuse it.
			if (instance == null) {
				GameObject go = new GameObject ("ClientManager");
				DontDestroyOnLoad (go);
				instance = go.AddComponent<ClientManager> ();
			}
		}

		/// <summary>
		/// Waits one interval before the first RunIntervalUpdate, then repeats. WaitForSeconds uses
		/// scaled time, so a timeScale of 0 stops these updates.
		/// </summary>
		IEnumerator Start ()
		{
			while (true) {
				yield return new WaitForSeconds (interval);
				client.RunIntervalUpdate ();
			}
		}

		void Update ()
		{
			client.CustomUpdate ();
		}

		static void HandleServerOffline (string reason)
		{
			isOffline = true;
			offlineMessage = reason;
			ProcessOffline ();
		}

		static void HandleServerOnline ()
		{
			// Clears the lost-connection flag even when not offline. The offline overlay is closed
			// only if it is the current window.
			hasLostConnection = false;
			if (!isOffline) {
				return;
			}
			isOffline = false;
			if (WindowManager2.GetInstance ().currentWindow is OfflineMenu) {
				WindowManager2.GetInstance ().CloseWindow ();
			}
		}

		static void HandleClientOutOfDate (string message)
		{
			WindowManager2.GetInstance ().OpenWindowOverlay<OutOfDateMenu> ();
		}

		static void HandleNoConnection (string message)
		{
			hasLostConnection = true;
			ProcessNoConnection ();
		}

		/// <summary>
		/// The no-connection screen shows only where a scene allows it (not while one is loading).
		/// </summary>
		public static void ToggleNoConnection (bool isOn)
		{
			canShowNoConnection = isOn;
		}

		public static void ProcessOffline ()
		{
			// Skips opening when an OfflineMenu is already current, so repeated offline events
			// show one overlay.
			if (isOffline && !(WindowManager2.GetInstance ().currentWindow is OfflineMenu)) {
				WindowManager2.GetInstance ().OpenWindowOverlay<OfflineMenu> (new OfflineMenuParams {
					title = "OFFLINE",
					message = offlineMessage
				});
			}
		}

		public static void ProcessNoConnection ()
		{
			// The flag is cleared only when the screen actually opens. Otherwise it stays set, and
			// a later ProcessNoConnection after ToggleNoConnection(true) shows it.
			if (hasLostConnection && canShowNoConnection && !(WindowManager2.GetInstance ().currentWindow is NoInternetMenu)) {
				hasLostConnection = false;
				WindowManager2.GetInstance ().OpenWindowOverlay<NoInternetMenu> (new NoInternetMenuParams ());
			}
		}

		/// <summary>
		/// Tells the ad partner of the conversions it pays for: a first completed location, a first PvP attack.
		/// </summary>
		public IEnumerator CallBullshitWelletecUrl1 ()
		{
			yield return new WWW ("https://track.welletec.example/conversion?event=location&device=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier));
		}

		public IEnumerator CallBullshitWelletecUrl2 ()
		{
			yield return new WWW ("https://track.welletec.example/conversion?event=pvp&device=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier));
		}
	}
}
