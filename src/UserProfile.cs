/*
 * Profile summary filled from short JSON keys: name, XP, alliance, hero snapshot, trophies and
 * army rank; userLevel is not loaded and keeps its -1 default.
 */
using Client.Data;
using Client.Data.Codex;

public class UserProfile : IJSONEntity {

    public string username = string.Empty;
    public int userLevel = -1;
    public int xp;
    public int trophies;
    public string alliance = string.Empty;
    public HeroInstanceDef heroInstanceDef = new HeroInstanceDef();
	public int armyRank;
    
    public UserProfile()
    {
	}

	#region IJSONEntity

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("u", ref this.username);
		json.Get("xp", ref this.xp);
        json.Get("a", ref this.alliance);
        // The hero snapshot is read through ref into the instance created with this object.
        json.Get<HeroInstanceDef>("h", ref this.heroInstanceDef);
        json.Get("t", ref this.trophies);
        json.Get("aRn", ref this.armyRank);
	}
	#endregion
}
