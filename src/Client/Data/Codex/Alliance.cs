/*
 * Models the player's alliance: its owner, members, ranking, shard count and pending applications,
 * loaded from and saved to JSON. Init binds a key store and fills the object from the JSON stored
 * there. Writes through dataStore are only queued and reach storage when ProcessSaveStorage runs.
 * Member lookups and rank checks work off the members list, which each JSON load rebuilds from a
 * dictionary keyed by username.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class Alliance : IJSONEncodable, IJSONEntity
	{
		public enum RegistrationType
		{
			OPEN,
			INVITE,
			CLOSED,
			/// <summary>
			/// PUBLIC is an alias with the same value as OPEN, so both show as "Anyone can join".
			/// </summary>
			PUBLIC = OPEN
		}
		
		public string id = string.Empty;
		public string owner = string.Empty;
		public MongoDate dateAdded = new MongoDate();
		public RegistrationType regType;
		public string description = string.Empty;
		public AllianceRanking ranking = new AllianceRanking();
		public int syncId;
		public int memberLimit = 0;
		public List<AllianceMember> members = new List<AllianceMember>();
		public int shards;
		public List<AllianceMemberApplication> applications = new List<AllianceMemberApplication>();
		public event Action onApplicationsChanged;
		
		/// <summary>
		/// Unset until Init runs, so dataStore and ProcessSaveStorage need Init first.
		/// </summary>
		private FileKeyStore storage;
		
		private string dataStore
		{
			get
			{
				// Yields an empty JSON object when nothing has been saved under this key yet.
				return storage.GetValue("FreezerUserDataStoreAlliance","{}");
			}
			set
			{
				queueDataStore = value;
			}
		}
		private string queueDataStore = string.Empty;
		public void ProcessSaveStorage()
		{
			if (queueDataStore.Length>0)
			{
				storage.SetValue("FreezerUserDataStoreAlliance", queueDataStore);
				queueDataStore = string.Empty;
			}
		}
		
		public void Init(FileKeyStore storage)
		{
			// syncId is set to -1 before loading, and a syncId in the stored JSON overwrites it.
			syncId = -1;
			this.storage = storage;
			
			PopulateFromJSON(dataStore);
		}
		
		public bool IsFull()
		{
			// With memberLimit 0, the default, an alliance counts as full even with no members.
			return members.Count >= memberLimit;
		}
		
		public string GetRegType()
		{
			switch (regType)
			{
				case RegistrationType.OPEN: return "Anyone can join";
				case RegistrationType.INVITE: return "Join by request";
				case RegistrationType.CLOSED: return "Closed";
			}
			// Reached only for values outside the three named cases.
			return string.Empty;
		}
		
		public AllianceMember GetMemberByName(string username)
		{
			return members.Find(obj => obj.user == username);
		}
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("o", ref owner);
			json.Get("dA", ref dateAdded);
			json.Get("mL", ref memberLimit);
			json.Get("d", ref description);
			regType = json.GetEnum<RegistrationType>("rT", RegistrationType.CLOSED);
			json.Get("aR", ref ranking);
			json.Get("syncId", ref syncId);
			json.Get("s", ref shards);
			
			members.Clear();
			
			Dictionary<string, AllianceMember> membersTemp = json.GetDictionary<AllianceMember>("m");
			
			if (membersTemp != null)
			{
				foreach (var pair in membersTemp)
				{
					// The dictionary key is the username, so it is copied into each member;
					// ConvertToJSON keys members by user again.
					pair.Value.user = pair.Key;
					members.Add(pair.Value);
				}
			}
			
			
		}
		
		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("_id", id);
			json.Put("o", owner);
			json.Put("dA", dateAdded);
			json.Put("d", description);
			json.Put("rT", regType.ToString());
			json.Put("aR", ranking);
			json.Put("syncId", syncId);
			json.Put("s", shards);
			
			var jMembers = new JSONWrapper();
			foreach (AllianceMember member in members)
			{
				jMembers.Put(member.user, member);
			}
			
			json.Put("m", jMembers);

			return json.ConvertToJSON();
		}
		
		public AllianceMember GetMe()
		{
			return members.Find(obj => obj.user == ClientManager.client.Username);
		}
		
		public int GetRank(string username)
		{
			var member = members.Find(obj => obj.user == username);
			if (member != null)
			{
				return member.rank;
			}
			else
			{
				// Non-members get rank 0, so IsAdmin is false for them.
				return 0;
			}
		}
		
		public bool IsAdminRank(int rank)
		{
			return (rank >= AllianceMemberRankType.LEADER_2);
		}
		public bool IsAdmin(string user)
		{
			return (GetRank(user)>= 2);
		}
		
		public void OpenMemberInfo(string user)
		{
			var member = GetMemberByName(user);
			if (member != null)
			{
				// The viewer's admin rank, not the selected member's, decides the overlay's
				// isAdmin.
				bool isAdmin = IsAdmin(ClientManager.client.Username);
				
				WindowManager2.GetInstance().OpenWindowOverlay<GuildMemberInfoAdminMenu>(new GuildMemberInfoAdminMenuParams()
				{
					memberName = member.user,
					isAdmin = isAdmin,
				});
			}
			else
			{
				WindowManager2.GetInstance().OpenUserProfile(user);
			}
			
		}
		
		public void RemoveApplication(AllianceMemberApplication application)
		{
			if (applications.Contains(application))
			{
				applications.Remove(application);
			}
			// The event fires even when the application was not in the list.
			if (onApplicationsChanged != null)
			{
				onApplicationsChanged();
			}
			
		}
	}
	
}
