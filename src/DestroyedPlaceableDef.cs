/*
 * Stores a placeable type and an amount, and reads and writes them as JSON under the short keys
 * "t" and "a".
 */
using Client.Data.Codex;
using System;

public class DestroyedPlaceableDef : IJSONEncodable, IJSONEntity
{
  public PlaceableInfo.Type type;

  public int amount;

  public virtual void PopulateFromJSON(JSONWrapper json)
  {
    this.type = json.GetEnum<PlaceableInfo.Type>("t", PlaceableInfo.Type.AmbushBush);
    json.Get("a", ref this.amount);
  }

  public virtual string ConvertToJSON()
  {
    JSONWrapper jsonWrapper = new JSONWrapper();
    // The enum is written as its name string, which is what GetEnum reads back.
    jsonWrapper.Put("t", this.type.ToString());
    jsonWrapper.Put("a", this.amount);
    return jsonWrapper.ConvertToJSON();
  }
}
