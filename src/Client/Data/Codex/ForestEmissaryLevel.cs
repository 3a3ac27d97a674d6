/*
 * A building level that adds an integer region-unlocked value, read from "_rU" after the shared
 * fields.
 */
namespace Client.Data.Codex
{
  public class ForestEmissaryLevel : VillageBuildingLevel
  {
    public int regionUnlocked;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      json.Get("_rU", ref regionUnlocked);
    }
  }
}
