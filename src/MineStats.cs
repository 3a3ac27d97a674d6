/*
 * Holds a rating and the player's own rank, read from and written to JSON under the keys "r" and
 * "mR".
 */
using UnityEngine;

public class MineStats : IJSONEncodable, IJSONEntity
{
    public int rating;

    public int myRank;

    public MineStats()
        : base()
    {
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("r", ref this.rating);
        json.Get("mR", ref this.myRank);
    }

    public string ConvertToJSON()
    {
        JSONWrapper jSONWrapper = new JSONWrapper();
        jSONWrapper.Put("r", this.rating);
        jSONWrapper.Put("mR", this.myRank);
        return jSONWrapper.ConvertToJSON();
    }
}
