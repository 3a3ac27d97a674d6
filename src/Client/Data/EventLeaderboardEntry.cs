/*
 * Holds one leaderboard row (user, rating, xp and rank) read from and written to JSON under short
 * keys.
 */
namespace Client.Data
{
    public class EventLeaderboardEntry : IJSONEncodable, IJSONEntity
    {
        public int rank;

        public string user;

        public int rating;

        public int xp;

        public EventLeaderboardEntry()
            : base()
        {
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
            // Only user, rating and xp are read here, so rank keeps whatever value it already had.
            json.Get("u", ref this.user);
            json.Get("r", ref this.rating);
            json.Get("xp", ref this.xp);
        }

        public virtual string ConvertToJSON()
        {
            JSONWrapper jSONWrapper = new JSONWrapper();
            // The rank is written under "t".
            jSONWrapper.Put("t", this.rank);
            jSONWrapper.Put("u", this.user);
            jSONWrapper.Put("r", this.rating);
            jSONWrapper.Put("xp", this.xp);
            return jSONWrapper.ConvertToJSON();
        }
    }
}
