/*
 * Holds one dispatch message (a date, a kind, and a purchase id and amount) and converts it to and
 * from JSON under short keys. The same keys are used in both directions, so "d", "t", "pI" and
 * "pA" must stay in step between PopulateFromJSON and ConvertToJSON.
 */
using System;

namespace Client.Data.Codex
{
    public class DispoMessage : IJSONEncodable, IJSONEntity
    {
        public MongoDate date;

        public DispoMessage.Type type;

        public string purchaseId = string.Empty;

        public int purchaseAmount;

        public DispoMessage() : base()
        {
            // Starts with a fresh MongoDate so the date is not null before JSON is applied.
            this.date = new MongoDate();
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get<MongoDate>("d", ref this.date);
            // The kind is read by enum name, and CrystalPurchase is used when "t" is missing or
            // does not parse.
            this.type = json.GetEnum<DispoMessage.Type>("t", DispoMessage.Type.CrystalPurchase);
            json.Get("pI", ref this.purchaseId);
            json.Get("pA", ref this.purchaseAmount);
        }

        public virtual string ConvertToJSON()
        {
            JSONWrapper jSONWrapper = new JSONWrapper();
            jSONWrapper.Put("d", this.date);
            // Written as the enum name, which matches how GetEnum reads it back.
            jSONWrapper.Put("t", this.type.ToString());
            jSONWrapper.Put("pI", this.purchaseId);
            jSONWrapper.Put("pA", this.purchaseAmount);
            return jSONWrapper.ConvertToJSON();
        }

        public enum Type
        {
            Text,
            CrystalPurchase
        }
    }
}
