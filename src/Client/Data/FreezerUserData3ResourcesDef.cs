/*
 * Tracks gold, crystal and XP for the player. It persists like the other user-data parts, queuing
 * JSON under its own FileKeyStore key until ProcessSaveStorage writes it. XP is gained in two
 * steps. AddXP only submits an EarnXPCommand, and FinaliseAddXP applies the amount, caps it,
 * updates the profile's XP fields, posts a notification and raises onUpdateXP. Level-ups are
 * reported through CheckXP.
 */
#define SERVER_LIVE

using System;
using Client.Data.Codex;

namespace Client.Data
{
	public class FreezerUserData3ResourcesDef : IJSONEncodable, IJSONEntity {
		public Currency gold = new Currency(0);
		public Currency crystal = new Currency(0);
		
		public int xp;
		
        public event Action<int, int, bool> onUpdateXP;
        public event Action onUpdateXPLevel;

		/// <summary>
		/// Looked up from the codex on every access. It is never cached, so it always follows the
		/// current xp.
		/// </summary>
		public XPStatus xpStatus { get { return CodexGeneral.instance.GetXPStatus(xp); } }

		private string queueDataStore = string.Empty;
		private FileKeyStore storage;

        /// <summary>
        /// Gold capacity comes from the village's maximum storage when logged in, and is 100
        /// otherwise.
        /// </summary>
        public FreezerUserData3ResourcesDef()
        {
            gold.GetMaxAmount = delegate ()
            {
                if (ClientManager.client.isLoggedIn)
                {
                    return ClientManager.client.userData.village.GetMaxGoldStorage();
                }
                else
                {
                    return 100;
                }
            };
        }

		private string dataStore {
			get {
				return storage.GetValue("FreezerUserData3ServerResources", "{}");
			}
			set {
				queueDataStore = value;
			}
		}

		public void ProcessSaveStorage() {
			if(queueDataStore.Length > 0) {
				storage.SetValue("FreezerUserData3ServerResources", queueDataStore);
				queueDataStore = string.Empty;
			}
		}
		
		public void UpdateDataStore() {
			dataStore = ConvertToJSON();
		}

		public void Init(FileKeyStore storage) {
			this.storage = storage;
		}
		
		public virtual void PopulateFromJSON(JSONWrapper json) {
			crystal.SetAmount( json.GetInt("c", 0) , true);
			gold.SetAmount( json.GetInt("g", 0), true);
			json.Get("xp", ref xp);
		}
		
		public virtual string ConvertToJSON() {
			JSONWrapper json = new JSONWrapper();
			json.Put("g", gold.GetAmount());
			json.Put("c", crystal.GetAmount());
			json.Put("xp", xp);
			return json.ConvertToJSON();
		}
		
		public void CollectGold() {
		}

		public int GetXP() {
			return xp;
		}
		
		/// <summary>
		/// Ignores zero or negative amounts. It does not change xp itself; the command path has to
		/// reach FinaliseAddXP for that.
		/// </summary>
		public void AddXP(int amount) {
            if (amount <= 0)
            {
                return;
            }

			ClientManager.client.userData.SubmitCommand(new EarnXPCommand
			{
				amount = amount
			});
            
		}

		/// <summary>
		/// Adds the amount and caps it at the codex maximum. It then records in the profile how
		/// much XP sits above the current level's start. Example: max 5000, xp 4900, amount 300, so
		/// xp becomes 5000. onUpdateXP receives the new value, the old value and true.
		/// </summary>
		public void FinaliseAddXP(int amount)
		{
            UnityEngine.Debug.Log("FinaliseAddXP - amount:" + amount);

			if (amount <= 0)
			{
				return;
			}

			int oldXP = xp;
			int oldLevel = xpStatus.currentLevel.id;

			xp += amount;
			if (xp > CodexGeneral.instance.GetMaxXP()) {
				xp = CodexGeneral.instance.GetMaxXP();
			}
            
			ClientManager.client.userData.profile.maxLevelXpReached = xpStatus.xp - xpStatus.currentLevel.xp;
			ClientManager.client.userData.profile.OnChanged();

			CheckXP();

			// notification!
			GameNotificationManager.instance.AddNotification(new GameNotification {
				type = GameNotification.Type.HeroXP,
				message = "Gained " + amount + " XP!",
				date = MongoDate.NowUTC
			});

			if(onUpdateXP != null) {
				onUpdateXP(this.xp, oldXP, true);
			}
		}

		/// <summary>
		/// While logged in, raises onUpdateXPLevel whenever the level is above lastNotifiedXPLevel.
		/// It keeps firing on each call until VerifyXPNotification moves that marker up.
		/// </summary>
		public void CheckXP() {
			if(ClientManager.client.isLoggedIn) {
				if (xpStatus.currentLevel.id > ClientManager.client.userData.profile.lastNotifiedXPLevel) {
                    ClientManager.client.userData.profile.maxLevelReached = xpStatus.currentLevel.id;
                    ClientManager.client.userData.profile.OnChanged();
                    if (onUpdateXPLevel != null) 
					{
						onUpdateXPLevel();
					}
				}
			}
		}

		public void VerifyXPNotification(int level) {
			ClientManager.client.userData.profile.lastNotifiedXPLevel = level;
		}

		public void ProcessXpLevelChangeCheck()
		{
		}

		/// <summary>
		/// Joins gold, crystal and xp with no separator before calling MD5(). Example: 50, 3 and 7
		/// give "5037".
		/// </summary>
		public string GenerateHash() {
			return (string.Concat( new object[] {
				String.Empty, 
				gold.GetAmount(), 
				crystal.GetAmount(), 
				xp
			}) ).MD5();
		}

	}
}
