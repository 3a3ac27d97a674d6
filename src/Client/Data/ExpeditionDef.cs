/*
 * Holds one expedition as exchanged in JSON: the ExpeditionDef with its troops, sent items, start
 * and expiry times, and a nested ExpeditionResult carrying the outcome and the returned and
 * rewarded troops and items. Each class reads and writes the same short keys, so its
 * PopulateFromJSON and ConvertToJSON must change together. The timing methods compare the stored
 * times, in seconds, with the client's server-adjusted clock. IsFinished also consults the
 * result's type and its isGettingResult flag.
 */
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class ExpeditionDef : IJSONEncodable, IJSONEntity
    {
        public int id = 0;
        public List<UnitIndDef> indTroops = new List<UnitIndDef>();
        public List<ItemDef> sentItems = new List<ItemDef>();
        public MongoDate startTime = new MongoDate();
        public MongoDate expiryTime = new MongoDate();
        public ExpeditionResult result = new ExpeditionResult();

        public ExpeditionDef()
        {
        }

        /// <summary>
        /// Lists are cleared before each Get so that repopulating an existing def replaces entries
        /// rather than appending; the keys here must stay in step with ConvertToJSON.
        /// </summary>
        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("id", ref id);

            indTroops.Clear();
            json.Get<UnitIndDef>("iT", ref indTroops);

            sentItems.Clear();
            json.Get<ItemDef>("sI", ref sentItems);

            json.Get<MongoDate>("sT", ref startTime);
            json.Get<MongoDate>("eT", ref expiryTime);

            json.Get<ExpeditionResult>("r", ref result);
        }

        /// <summary>
        /// Writes the same short keys that PopulateFromJSON reads, so a converted def can be read
        /// back into another instance.
        /// </summary>
        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put("id", id);
            json.Put<UnitIndDef>("iT", indTroops);
            json.Put<ItemDef>("sI", sentItems);
            json.Put("sT", startTime);
            json.Put("eT", expiryTime);
            json.Put("r", result);
            return json.ConvertToJSON();
        }

        public ExpeditionInfo GetInfo()
        {
            // Looks the expedition's static data up in the codex by id on every call.
            return CodexWorld.instance.GetExpedition(id);
        }

        /// <summary>
        /// Determines whether the current expedition is finished.
        /// </summary>
        /// <returns><c>true</c> if this instance is finished; otherwise, <c>false</c>.</returns>
        public bool IsFinished()
        {
            // Both parts must hold: the clock must be strictly past expiry, and the result must be
            // in fetch or have type Ambush or Success. A None or Pending result with
            // isGettingResult false keeps this false even after expiry, while IsComplete is
            // already true when the clock equals expiry.
            return (ClientManager.client.serverAdjustedUTC.sec > expiryTime.sec) &&
                    (result.isGettingResult || result.type == ExpeditionResult.Type.Ambush || result.type == ExpeditionResult.Type.Success);
        }

        /// <summary>
        /// Gets the percentage of elapsed time on the expedition
        /// </summary>
        /// <returns></returns>
        public float GetPercentComplete()
        {
            // Elapsed seconds over total duration, computed as a float because the divisor is
            // cast. Example: start 1000, expiry 1600, now 1300 gives 300 / 600 = 0.5. The value is
            // negative before start and exceeds 1 after expiry, since it is not clamped; if start
            // equals expiry the float division gives infinity, or NaN at zero elapsed.
            return (ClientManager.client.serverAdjustedUTC.sec - startTime.sec) /
                   (float)(expiryTime.sec - startTime.sec);
        }

        public bool IsComplete()
        {
            // True from the second the clock reaches expiryTime, provided expiry lies after start.
            return GetPercentComplete() >= 1.0f;
        }

        /// <summary>
        /// Gets the amount of seconds before the expedition is completed
        /// </summary>
        /// <returns>The amount of time in seconds</returns>
        public int GetTimeLeft()
        {
            // Goes negative once expiry has passed, e.g. expiry 1600 at now 1650 gives -50.
            return expiryTime.sec - ClientManager.client.serverAdjustedUTC.sec;
        }

        public ExpeditionDef Clone()
        {
            // Both lists are new, so adding or removing entries on the clone leaves this def
            // untouched, but the list entries and the result object are shared with the original.
            return new ExpeditionDef
            {
                id = id,
                indTroops = new List<UnitIndDef>(indTroops),
                sentItems = new List<ItemDef>(sentItems),
                startTime = startTime,
                expiryTime = expiryTime,
                result = result
            };
        }
    }

    public class ExpeditionResult : IJSONEncodable, IJSONEntity
    {
        public enum Type
        {
            None,
            Pending,
            Success,
            Ambush
        };

        public int id = 0;
        public Type type = Type.None;
        public MongoDate dateCompleted = new MongoDate();
        public String user = String.Empty;
        public int userLevel = 0;
        public String info = String.Empty;
        public List<UnitDef> troops = new List<UnitDef>();
        public List<UnitIndDef> indTroops = new List<UnitIndDef>();
        public List<UnitIndDef> indTroopsReturned = new List<UnitIndDef>();
        public List<ItemDef> sentItems = new List<ItemDef>();
        public List<ItemDef> sentItemsReturned = new List<ItemDef>();
        public List<ItemDef> itemList = new List<ItemDef>();
        public List<ItemDef> bonusItemList = new List<ItemDef>();
        public List<ItemDef> lootSackItemList = new List<ItemDef>();
        public bool isDeviceUpgraded = false;
        public int deviceUpgradeCount = 0;
        /// <summary>
        /// Neither conversion method reads or writes this flag, so repopulating from JSON leaves
        /// its current value in place; IsFinished treats true as enough once expiry has passed.
        /// </summary>
        public bool isGettingResult = false;

        public ExpeditionResult()
        {
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("id", ref id);
            // ConvertToJSON stores the enum as its name under "t", and it is read back here with
            // Type.None passed as the default.
            type = json.GetEnum<Type>("t", Type.None);
            json.Get<MongoDate>("dC", ref dateCompleted);
            json.Get("u", ref user);
            json.Get("uL", ref userLevel);
            json.Get ("in", ref info);

            // Each list is cleared before its Get so a reused result keeps no entries from an
            // earlier population.
            troops.Clear();
            json.Get<UnitDef>("tr", ref troops);

            indTroops.Clear();
            json.Get<UnitIndDef>("iT", ref indTroops);

            indTroopsReturned.Clear();
            json.Get<UnitIndDef>("iTR", ref indTroopsReturned);

            sentItems.Clear();
            json.Get<ItemDef>("sI", ref sentItems);

            sentItemsReturned.Clear();
            json.Get<ItemDef>("sIR", ref sentItemsReturned);

            itemList.Clear();
            json.Get<ItemDef>("iL", ref itemList);

            bonusItemList.Clear();
            json.Get<ItemDef>("bIL", ref bonusItemList);

            lootSackItemList.Clear();
            json.Get<ItemDef>("lSIL", ref lootSackItemList);

            json.Get("iDU", ref this.isDeviceUpgraded);
            json.Get ("dUC", ref this.deviceUpgradeCount);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put("id", id);
            // Written as the enum name rather than its number, matching the GetEnum read in
            // PopulateFromJSON.
            json.Put("t", type.ToString());
            json.Put("dC", dateCompleted);
            json.Put("u", user);
            json.Put("uL", userLevel);
            json.Put("in", info);
            json.Put<UnitDef>("tr", troops);
            json.Put<UnitIndDef>("iT", indTroops);
            json.Put<UnitIndDef>("iTR", indTroopsReturned);
            json.Put<ItemDef>("sI", sentItems);
            json.Put<ItemDef>("sIR", sentItemsReturned);
            json.Put<ItemDef>("iL", itemList);
            json.Put<ItemDef>("bIL", bonusItemList);
            json.Put<ItemDef>("lSIL", lootSackItemList);
            json.Put("iDU", isDeviceUpgraded);
            json.Put("dUC", deviceUpgradeCount);
            return json.ConvertToJSON();
        }
    }
}
