/*
 * Item info for a hammer, which adds a model name and a float damage value to the shared weapon
 * fields.
 */
namespace Client.Data.Codex
{
  public class HammerInfo : WeaponInfo
  {
    public string model;

    public float damage;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("model", ref model);
      json.Get("damage", ref damage);
    }
  }
}
