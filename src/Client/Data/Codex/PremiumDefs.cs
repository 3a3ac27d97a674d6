/*
 * Holds premium-store definitions read from JSON. They cover ally, crystal and gold purchase
 * packs, two ratio tables keyed by a minimum time or a minimum gold amount, currency conversion
 * ratios by code, and village shield offers with a crystal cost and a time.
 */
namespace Client.Data.Codex
{
    public class AllyPurchaseInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("n", ref this.name);
            // Amount is under "ai" here and in CrystalPurchaseInfo, but under "a" in
            // GoldPurchaseInfo, whose purchase id is under "p" rather than "id".
            json.Get("ai", ref this.amount);
            json.Get("id", ref this.purchaseId);
        }

        public string name;
        public int amount;
        public string purchaseId;
    }

    public class CrystalPurchaseInfo : IJSONEntity
    {
        /// <summary>
        /// price and currencyCode are not among the keys read here, so this method leaves them as
        /// they were.
        /// </summary>
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("n", ref this.name);
            json.Get("ai", ref this.amount);
            json.Get("id", ref this.purchaseId);
            
            json.Get("oA", ref this.offerAmount);
            json.Get("oE", ref this.offerExpiry);
        }

        /// <summary>
        /// Copies every field into a new object; all are value types or strings, which are
        /// immutable, so the copy shares nothing that either side can change.
        /// </summary>
        public CrystalPurchaseInfo Clone() {
            return new CrystalPurchaseInfo() {
                name = this.name,
                amount = this.amount,
                purchaseId = this.purchaseId,
                price = this.price,
                currencyCode = this.currencyCode,
                offerAmount = this.offerAmount,
                offerExpiry = this.offerExpiry
            };
        }

        public string name;
        public int amount;
        public string purchaseId;
        public decimal price;
        public string currencyCode = string.Empty;
        public int offerAmount;
        public int offerExpiry;
    }

    public class CrystalTimeRatio : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            // Each entry pairs a threshold with a float ratio; GoldCrystalRatio has the same shape
            // with a gold threshold.
            json.Get("mT", ref this.minTime);
            json.Get("r", ref this.ratio);
        }

        public int minTime;
        public float ratio;
    }

    public class CurrencyConversion : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("c", ref this.code);
            json.Get("r", ref this.ratio);
        }

        public string code;
        public float ratio;
    }

    public class GoldCrystalRatio : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("mG", ref this.minGold);
            json.Get("r", ref this.ratio);
        }

        public int minGold;
        public float ratio;
    }

    public class GoldPurchaseInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("n", ref this.name);
            json.Get("a", ref this.amount);
            json.Get("p", ref this.purchaseId);
        }

        public string name;
        public int amount;
        public string purchaseId;
    }

    public class VillageShieldInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            // Shield offers are keyed by an integer id, with a cost in crystals and a time.
            json.Get("id", ref this.id);
            json.Get("cC", ref this.crystalCost);
            json.Get("n", ref this.name);
            json.Get("t", ref this.time);
        }

        public int id;
        public int crystalCost;
        public string name;
        public int time;
    }
}
