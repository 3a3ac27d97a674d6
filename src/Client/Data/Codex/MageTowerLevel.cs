/*
 * A building level that adds a float enchant-speed bonus, read from "_e" after the shared fields.
 */
namespace Client.Data.Codex
{
  public class MageTowerLevel : VillageBuildingLevel
  {
    public float enchantSpeedBonus;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_e", ref enchantSpeedBonus);
    }
  }
}
