/*
 * Item info for a staff. It adds a model, a close-range damage value, a close range and a ranged
 * damage value to the shared weapon fields.
 */
namespace Client.Data.Codex
{
  public class StaffInfo : WeaponInfo
  {
    public string model;

    public float closeDamage;

    public float closeRange;

    public float rangeDamage;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("model", ref model);
      json.Get("closeDamage", ref closeDamage);
      json.Get("closeRange", ref closeRange);
      json.Get("rangeDamage", ref rangeDamage);
    }
  }
}
