/*
 * A building level type that adds no fields to the shared level data.
 */
namespace Client.Data.Codex
{
  public class ArchitectLevel : VillageBuildingLevel
  {
    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
    }
  }
}
