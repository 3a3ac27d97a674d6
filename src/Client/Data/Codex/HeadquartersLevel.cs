/*
 * A building level that adds an item capacity from "_iC" and a gold capacity from "_gC" after the
 * shared fields.
 */
namespace Client.Data.Codex
{
  public class HeadquartersLevel : VillageBuildingLevel
  {
    public int itemCapacity;

    public int goldCapacity;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_iC", ref itemCapacity);
      json.Get("_gC", ref goldCapacity);
    }
  }
}
