/*
 * Item info for a bow. It adds a model, a fire rate, a range and an integer arrow value to the
 * shared weapon fields.
 */
namespace Client.Data.Codex
{
  public class BowInfo : WeaponInfo
  {
    public string model;

    public float rate;

    public float range;

    public int arrow;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("model", ref model);
      json.Get("rate", ref rate);
      json.Get("range", ref range);
      json.Get("arrow", ref arrow);
    }
  }
}
