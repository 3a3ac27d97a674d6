/*
 * A building level for plants, which adds an integer harvest time read from "_hT".
 */
namespace Client.Data.Codex
{
  public class VillagePlantLevel : VillageBuildingLevel
  {
    public int harvestTime;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_hT", ref harvestTime);
    }
  }
}
