/*
 * Keeps log messages and purchase records in JSON-serialisable lists, with a change counter and an
 * event on LogDef that report each change. LogMessageDef carries a date and text.
 * FreezerUserDataLogDef holds a messages list under the same key LogDef uses.
 */
using System;
using System.Collections.Generic;

namespace Client.Data
{
    public class FreezerUserDataLogDef : IJSONEncodable, IJSONEntity
    {
        public int curId = 0;

        public List<LogMessageDef> messages = new List<LogMessageDef>();

        public FreezerUserDataLogDef()
        {
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            messages.Clear();
            json.Get<LogMessageDef>("messages", ref messages);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put<LogMessageDef>("messages", messages);

            return json.ConvertToJSON();
        }
    }

    public class LogDef : IJSONEncodable, IJSONEntity
    {
        public event Action OnUpdated;
        /// <summary>
        /// Goes up by one on each change made through AddMessage or RemovePurchaseHistory;
        /// ResetSync compares it with localSaveSyncId.
        /// </summary>
        public int localSyncId = 0;
        public int localSaveSyncId = 0;
        public List<LogMessageDef> messages = new List<LogMessageDef>();
        public List<FreezerPurchase> purchases = new List<FreezerPurchase>();

        public LogDef()
        {
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            // Messages are cleared before reading so they are replaced; population does not raise
            // OnUpdated or touch the counter.
            messages.Clear();
            json.Get<LogMessageDef>("messages", ref messages);
            json.Get<FreezerPurchase>("purchases", ref purchases);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put<LogMessageDef>("messages", messages);
            json.Put<FreezerPurchase>("purchases", purchases);

            return json.ConvertToJSON();
        }

        public void AddMessage(LogMessageDef messageDef)
        {
            messages.Add(messageDef);
            OnLogUpdated();
        }

        public void RemovePurchaseHistory(FreezerPurchase purchase)
        {
            purchases.Remove(purchase);
            OnLogUpdated();
        }

        /// <summary>
        /// Increments the counter before raising OnUpdated, so handlers already see the new count.
        /// </summary>
        private void OnLogUpdated()
        {
            localSyncId++;
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        /// <summary>
        /// Zeroes the counter only when it still equals localSaveSyncId. Example: three changes
        /// make it 3; with localSaveSyncId at 3 it resets to 0, but after a fourth change it is 4
        /// and stays.
        /// </summary>
        public void ResetSync()
        {
            if (localSaveSyncId == localSyncId)
            {
                localSyncId = 0;
            }
        }
    }


    public class LogMessageDef : IJSONEncodable, IJSONEntity
    {
        public MongoDate date = new MongoDate();
        public string message = null;

        public LogMessageDef()
        { 
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get<MongoDate>("date", ref date);
            json.Get("message", ref message);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put("date", date);
            json.Put("message", message);

            return json.ConvertToJSON();
        }
    }
}
