/*
 * A building level that adds an integer capacity, read from "_c" after the shared fields.
 */
namespace Client.Data.Codex
{
  public class TrainingCampLevel : VillageBuildingLevel
  {
    public int capacity;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_c", ref capacity);
    }
  }
}
