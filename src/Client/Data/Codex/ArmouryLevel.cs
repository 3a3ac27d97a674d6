/*
 * A building level that adds a float build-speed bonus, read from "_b" after the shared fields.
 */
namespace Client.Data.Codex
{
  public class ArmouryLevel : VillageBuildingLevel
  {
    public float buildSpeedBonus;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_b", ref buildSpeedBonus);
    }
  }
}
