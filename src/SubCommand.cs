/*
 * Base for commands that record a user action as JSON. The constructor stamps the server-adjusted
 * time and the user name, or "-" when logged out. ConvertToJSON builds a fresh wrapper for the
 * virtual CreateJSON chain to fill.
 */
using Client;

public class SubCommand : IJSONEncodable, IJSONEntity
{
    /// <summary>
    /// Null until ConvertToJSON runs and replaced on every call, so CreateJSON overrides must write
    /// to it only from inside that call.
    /// </summary>
    protected JSONWrapper baseJson;
    public MongoDate date = new MongoDate();
    public string log = string.Empty;
    public string user = string.Empty;
    
    public SubCommand()
    {
		this.date = ClientManager.client.serverAdjustedUTC;
		if (ClientManager.client.isLoggedIn)
        {
			this.user = ClientManager.client.Username;
        }
        else
        {
            this.user = "-";
        }
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
		json.Get("_d", ref this.date);
        json.Get("l", ref this.log);
        json.Get("u", ref this.user);
    }

    public virtual string ConvertToJSON()
    {
        baseJson = new JSONWrapper();
        CreateJSON();
        return baseJson.ConvertToJSON();
    }

    protected virtual void CreateJSON()
    {
        baseJson.Put("_d", this.date);
        baseJson.Put("l", this.log);
        baseJson.Put("u", this.user);
    }

    public virtual bool Process(FreezerUserData3 userData3)
    {
        return false;
    }

    public override string ToString()
    {
        return "[" + this.GetType().Name + "] - " + this.log;
    }
}
