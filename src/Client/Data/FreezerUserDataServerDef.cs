/*
 * Keeps per-user server data: a sync counter, a log level, per-region mine stats, an attack rank,
 * an ally definition and alliance fields. Init loads it from a key-value store, and ConvertToJSON
 * writes it back out as JSON with short keys. PopulateFromJSON stores the incoming JSON string in
 * a queue and raises onUpdated when syncId goes up. The store is only written when
 * ProcessSaveStorage is called.
 */
using System;
using System.Collections.Generic;
using Client.Data;
using UnityEngine;

namespace Client.Data
{
    public class FreezerUserDataServerDef : IJSONEncodable, IJSONEntity
    {
        /// <summary>
        /// The getter returns the last stored string, or "{}" if there is none. The setter only
        /// queues the value, so a read returns the old value until ProcessSaveStorage flushes the
        /// queue.
        /// </summary>
        private string dataStore
        {
            get
            {
                return storage.GetValue("FreezerUserDataStoreServer", "{}");
            }
            set
            {
                queueDataStore = value;
            }
        }

        public event Action onUpdated;

        private FileKeyStore storage = null;

        public int syncId = -1;

        public int logLevel = -1;

        public List<MineStats2> mineStats = new List<MineStats2>();

        public AttackRankDef attackRank = new AttackRankDef();

        public LorianAllyDef lorianAllyDef = new LorianAllyDef();

        public string allianceId = string.Empty;

        public int allianceSyncId = 0;

        private string queueDataStore = string.Empty;

        public void ProcessSaveStorage()
        {
            // An empty queue means nothing is waiting to be saved. Clearing the queue after the
            // write stops the same string being stored again.
            if (queueDataStore.Length > 0)
            {
                storage.SetValue("FreezerUserDataStoreServer", queueDataStore);
                queueDataStore = string.Empty;
            }
        }

        public void Init(FileKeyStore storage)
        {
            syncId = -1;
            logLevel = -1;
            this.storage = storage;
            // syncId was just reset to -1, so any stored syncId of 0 or more raises onUpdated
            // here.
            PopulateFromJSON(dataStore);
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            // The old syncId is kept so the event fires only when it increases. For example, 5 to
            // 6 fires the event, but 6 to 6 does not.
            int num = syncId;
            json.Get("syncId", ref syncId);
            json.Get("lL", ref logLevel);
            mineStats.Clear();
            Dictionary<string, MineStats2> dictionary = json.GetDictionary<MineStats2>("mS");
            if (dictionary != null)
            {
                foreach (KeyValuePair<string, MineStats2> item in dictionary)
                {
                    mineStats.Add(item.Value);
                }
            }
            json.Get("aR", ref attackRank);
            json.Get("lAD", ref lorianAllyDef);
            // This is reset first, so when "aId" is missing it stays empty instead of keeping the
            // previous alliance.
            allianceId = string.Empty;
            json.Get("aId", ref allianceId);
            json.Get("aS", ref allianceSyncId);
            dataStore = json.ToString();
            if (syncId > num && this.onUpdated != null)
            {
                this.onUpdated();
            }
        }

        public virtual string ConvertToJSON()
        {
            JSONWrapper jSONWrapper = new JSONWrapper();
            jSONWrapper.Put("syncId", syncId);
            jSONWrapper.Put("lL", logLevel);
            JSONWrapper jSONWrapper2 = new JSONWrapper();
            foreach (MineStats2 mineStat in mineStats)
            {
                jSONWrapper2.Put(mineStat.region, mineStat);
            }
            jSONWrapper.Put("mS", jSONWrapper2);
            jSONWrapper.Put("aR", attackRank);
            jSONWrapper.Put("lAD", lorianAllyDef);
            jSONWrapper.Put("aId", allianceId);
            jSONWrapper.Put("aS", allianceSyncId);
            return jSONWrapper.ConvertToJSON();
        }

        public MineStats2 GetMineStats(string region)
        {
            // Returns the first stats entry whose region matches, or the type's default value when
            // none does.
            return mineStats.Find((MineStats2 obj) => obj.region == region);
        }
    }
}
