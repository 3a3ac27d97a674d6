/*
 * Holds one region's mine statistics as stored on the server: loot state, lock, status, rating and
 * rank data, and attack counts. UserDefenceDef reads these to decide whether a mine is looted. The
 * same short keys are used for reading and writing.
 */
using Client.Data;
using UnityEngine;

public class MineStats2 : IJSONEncodable, IJSONEntity
{
    public string region;

    public UserDefenceDef.Status status;

    public bool isLooted;

    public int rating;

    public int myRank;

    public int myRankChange;

    public int attacks;

    public int loots;

    public int trophies;

    public MongoDate dateLooted;

    public DefenceLock mineLock;

    /// <summary>
    /// The date and lock start out non-null, so callers can read them before JSON is applied.
    /// </summary>
    public MineStats2()
        : base()
    {
        this.dateLooted = new MongoDate();
        this.mineLock = new DefenceLock();
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("re", ref this.region);
        // The status is read by enum name and defaults to Active.
        this.status = json.GetEnum<UserDefenceDef.Status>("s", UserDefenceDef.Status.Active);
        json.Get<MongoDate>("dL", ref this.dateLooted);
        json.Get("iL", ref this.isLooted);
        json.Get<DefenceLock>("l", ref this.mineLock);
        json.Get("r", ref this.rating);
        json.Get("mR", ref this.myRank);
        json.Get("mRC", ref this.myRankChange);
        json.Get("at", ref this.attacks);
        json.Get("lo", ref this.loots);
        json.Get("t", ref this.trophies);
    }

    public string ConvertToJSON()
    {
        JSONWrapper jSONWrapper = new JSONWrapper();
        jSONWrapper.Put("re", this.region);
        jSONWrapper.Put("s", this.status.ToString());
        jSONWrapper.Put("dL", this.dateLooted);
        jSONWrapper.Put("iL", this.isLooted);
        jSONWrapper.Put("l", this.mineLock);
        jSONWrapper.Put("r", this.rating);
        jSONWrapper.Put("mR", this.myRank);
        jSONWrapper.Put("mRC", this.myRankChange);
        jSONWrapper.Put("at", this.attacks);
        jSONWrapper.Put("lo", this.loots);
        jSONWrapper.Put("t", this.trophies);
        return jSONWrapper.ConvertToJSON();
    }

    public int GetAttacksDefended()
    {
        // Attacks that did not end in a loot. For example, 10 attacks with 3 loots gives 7.
        return this.attacks - this.loots;
    }
}
