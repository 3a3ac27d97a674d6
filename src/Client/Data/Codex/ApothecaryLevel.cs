/*
 * A building level that reads a create-speed bonus from "_c" and a queue slot count from "_q"
 * after the shared fields.
 */
namespace Client.Data.Codex
{
  public class ApothecaryLevel : VillageBuildingLevel
  {
    public float createSpeedBonus;

    public int queueSlots;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_c", ref createSpeedBonus);
      json.Get("_q", ref queueSlots);
    }
  }
}
