/*
 * A lock on a defence that records an owner string and an "until" time as a MongoDate, and saves
 * to and loads from those two keys.
 */
namespace Client.Data
{
  public class DefenceLock : IJSONEncodable, IJSONEntity
  {
    public string owner;

    public MongoDate until = new MongoDate();

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      json.Get<MongoDate>("until", ref this.until);
      json.Get("owner", ref this.owner);
    }

    public virtual string ConvertToJSON()
    {
      JSONWrapper jsonWrapper = new JSONWrapper();
      // The cast picks the encodable overload, so the date is written through its own
      // ConvertToJSON.
      jsonWrapper.Put("until", (IJSONEncodable)this.until);
      jsonWrapper.Put("owner", this.owner);
      return jsonWrapper.ConvertToJSON();
    }
  }
}
