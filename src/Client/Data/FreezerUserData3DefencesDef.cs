/*
 * Holds the player's defences, one per region, converts them to and from a JSON object keyed by
 * region id, and saves that JSON through a FileKeyStore. Saving takes two calls: UpdateDataStore
 * serialises the list into a queued string, and ProcessSaveStorage later writes the queue and
 * empties it, so storage changes only on the second call. Init must run first, since every storage
 * access goes through the store it sets.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

namespace Client.Data
{
    public class FreezerUserData3DefencesDef : ClientSyncEntityDef
    {
        public int syncId;
        string queueDataStore = string.Empty;
        FileKeyStore storage;

        /// <summary>
        /// Reads come straight from storage, with "{}" when the key is absent; writes only queue
        /// the string for ProcessSaveStorage.
        /// </summary>
        string dataStore
        {
            get { return storage.GetValue("FreezerUserData3StoreClientDefences", "{}"); }
            set { queueDataStore = value; }
        }

        public void ProcessSaveStorage()
        {
            // An empty queue means nothing new was serialised since the last write, so storage is
            // left alone.
            if (queueDataStore.Length > 0)
            {
                storage.SetValue("FreezerUserData3StoreClientDefences", queueDataStore);
                queueDataStore = string.Empty;
            }
        }

        public void Init(FileKeyStore storage)
        {
            this.syncId = -1;
            this.storage = storage;
        }

        public List<UserDefenceDef> defences = new List<UserDefenceDef>();

        public void UpdateDataStore()
        {
            dataStore = ConvertToJSON();
        }

        public void Clear()
        {
            // Only the sync id and the stored data are reset; the in-memory defences list keeps
            // its entries.
            this.syncId = -1;
            storage.Delete();
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
             this.defences.Clear();
            // The region-id keys are discarded and only the values are kept, in the dictionary's
            // enumeration order; a missing "d" leaves the list empty.
            Dictionary<string, UserDefenceDef> temp = json.GetDictionary<UserDefenceDef>("d");

            if (temp != null)
            {
                foreach (KeyValuePair<string, UserDefenceDef> def in temp)
                {
                    this.defences.Add (def.Value);
                }
            }
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            JSONWrapper defences = new JSONWrapper();

            foreach (UserDefenceDef userDefenceDef in this.defences)
            {
                defences.Put(userDefenceDef.regionId, (IJSONEncodable)userDefenceDef);
            }
            baseJson.Put("d", (IJSONEncodable)defences);
        }

        public bool HasDoneIntroMine()
        {
            return this.defences.Count > 0;
        }

        public List<UserDefenceDef> GetDefencesUpgrading()
        {
            return defences.FindAll(obj=> obj.IsUpgrading());
        }

        public int GetNumberOfDefencesUpgrading()
        {
            return GetDefencesUpgrading().Count;
        }

        public int GetDefencesCount()
        {
            return defences.Count;
        }

        public List<UserDefenceDef> GetDefences()
        {
            return defences;
        }

        public void AddDefence(UserDefenceDef userDefence)
        {
            // IncSyncId is called on the defence before it joins the list.
            userDefence.IncSyncId();
            defences.Add(userDefence);
        }

        public UserDefenceDef GetDefenceByRegion(string regionId)
        {
            return defences.Find(delegate(UserDefenceDef obj){ return obj.regionId == regionId;});
        }

        public int GetDefenceSyncId(string region)
        {
            UserDefenceDef def = GetDefenceByRegion(region);
            if (def != null)
            {
                return def.syncId;
            }
            // No defence for the region yields -1, the same value Init and Clear give this store's
            // own syncId.
            return -1;
        }
    }
}
