/*
 * A building level that adds an integer recruit-speed bonus, read from "_r" after the shared
 * fields.
 */
namespace Client.Data.Codex
{
  public class BarracksLevel : VillageBuildingLevel
  {
    public int recruitSpeedBonus;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_r", ref recruitSpeedBonus);
    }
  }
}
