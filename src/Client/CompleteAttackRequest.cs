/*
 * Reports the outcome of a finished attack to the server. The constructor captures every result
 * value, and Populate writes them after the base fields under short keys. Numbers, flags and
 * strings are added directly, while the two resource collections, the hero and each list are first
 * turned into JSON text. resAttacker, resDefender and heroInstanceDef must be non-null, because
 * Populate calls ConvertToJSON on each of them.
 */
using System.Collections.Generic;

namespace Client
{
    public class CompleteAttackRequest : FreezerRequest
    {
        /// <summary>
        /// Sent unchanged under "p"; nothing here checks its range.
        /// </summary>
        private int per;
        private List<DestroyedPlaceableDef> defencesDestroyed;
        private bool isLooted;
        private int goldLooted;
        private string userId;
        private string region;
        private Data.ResourceCollectionDef resAttacker;
        private Data.ResourceCollectionDef resDefender;
        private List<Data.ItemDef> attackingItemsWonList;
        private List<Data.ItemDef> defensiveItemsWonList;
        private int attackerLevel;
        private HeroInstanceDef heroInstanceDef;
        private List<UnitDef> unitsUsed = new List<UnitDef>();
        /// <summary>
        /// These empty initial lists are always replaced by the constructor arguments, so a null
        /// argument reaches Populate as null.
        /// </summary>
        private List<UnitIndDef> troopsUsed = new List<UnitIndDef>();
        private List<UnitIndDef> troopsKilled = new List<UnitIndDef>();
        private List<Data.ItemDef> itemsUsed;
        private bool isRevenge;
        private int timeTaken;
        private int scoutedDefencesLeft;
        /// <summary>
        /// The constructor always assigns this, so the empty default only shows if a caller passes
        /// string.Empty.
        /// </summary>
        private string reportId = string.Empty;

        public CompleteAttackRequest(int per, List<DestroyedPlaceableDef> defencesDestroyed, bool isLooted, int goldLooted, string userId, string region, Data.ResourceCollectionDef resAttacker, Data.ResourceCollectionDef resDefender, List<Data.ItemDef> attackingItemsWonList, List<Data.ItemDef> defensiveItemsWonList, int attackerLevel, HeroInstanceDef heroInstanceDef, List<UnitIndDef> troopsUsed, List<UnitIndDef> troopsKilled, List<Data.ItemDef> itemsUsed, bool isRevenge, int timeTaken, string reportId, int scoutedDefencesLeft)
        {
            this.per = per;
            this.defencesDestroyed = defencesDestroyed;
            this.isLooted = isLooted;
            this.goldLooted = goldLooted;
            this.userId = userId;
            this.region = region;
            this.resAttacker = resAttacker;
            this.resDefender = resDefender;
            this.attackingItemsWonList = attackingItemsWonList;
            this.defensiveItemsWonList = defensiveItemsWonList;
            this.attackerLevel = attackerLevel;
            this.heroInstanceDef = heroInstanceDef;
            this.troopsUsed = troopsUsed;
            this.troopsKilled = troopsKilled;
            this.itemsUsed = itemsUsed;
            this.isRevenge = isRevenge;
            this.timeTaken = timeTaken;
            this.reportId = reportId;
            this.scoutedDefencesLeft = scoutedDefencesLeft;
        }

        public override void OnResult(AuthWWW.Result result)
        {
        }

        public override string GetCommand()
        {
            return "game.completeAttack";
        }

        public override void Populate(AuthWWWForm form)
        {
            base.Populate(form);
            form.Add("p", per);
            // Each list gets a fresh JSONWrapper, so the JSON text for one field never contains
            // another field's list; the key given to Put matches the form key.
            JSONWrapper jsonWrapper = new JSONWrapper();
            jsonWrapper.Put<DestroyedPlaceableDef>("dD", defencesDestroyed);
            form.Add("dD", jsonWrapper.ConvertToJSON());
            form.Add("iL", isLooted);
            form.Add("gL", goldLooted);
            form.Add("u", userId);
            form.Add("r", region);
            // Each resource collection serializes itself; a null one throws here, before the
            // remaining fields are added.
            form.Add("rA", resAttacker.ConvertToJSON());
            form.Add("rD", resDefender.ConvertToJSON());
            JSONWrapper jsonWrapper2 = new JSONWrapper();
            jsonWrapper2.Put<Data.ItemDef>("aI", attackingItemsWonList);
            form.Add("aI", jsonWrapper2.ConvertToJSON());
            JSONWrapper jsonWrapper3 = new JSONWrapper();
            jsonWrapper3.Put<Data.ItemDef>("dI", defensiveItemsWonList);
            form.Add("dI", jsonWrapper3.ConvertToJSON());
            form.Add("aL", attackerLevel);
            // The hero is serialized the same way StartPvPAttackRequest sends it under "hD".
            form.Add("hD", heroInstanceDef.ConvertToJSON());
            JSONWrapper jsonWrapper4 = new JSONWrapper();
            jsonWrapper4.Put<UnitDef>("uU", unitsUsed);
            form.Add("uU", jsonWrapper4.ConvertToJSON());
            JSONWrapper jsonWrapper5 = new JSONWrapper();
            // troopsUsed and troopsKilled both hold UnitIndDef entries but go out under separate
            // keys "tU" and "tK", so the server can tell used from killed troops.
            jsonWrapper5.Put<UnitIndDef>("tU", troopsUsed);
            form.Add("tU", jsonWrapper5.ConvertToJSON());
            JSONWrapper jsonWrapper6 = new JSONWrapper();
            jsonWrapper6.Put<UnitIndDef>("tK", troopsKilled);
            form.Add("tK", jsonWrapper6.ConvertToJSON());
            JSONWrapper jsonWrapper7 = new JSONWrapper();
            jsonWrapper7.Put<Data.ItemDef>("iU", itemsUsed);
            form.Add("iU", jsonWrapper7.ConvertToJSON());
            // "iR" carries the revenge flag, the same key StartPvPAttackRequest uses for it.
            form.Add("iR", isRevenge);
            form.Add("tT", timeTaken);
            form.Add("rId", reportId);
            // The scouted-defence count is the last field; form order follows the order of these
            // Add calls.
            form.Add("sDL", scoutedDefencesLeft);
        }
    }
}
