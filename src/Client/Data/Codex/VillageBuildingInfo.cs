/*
 * A codex building entry loaded from JSON. It holds the id, name, category, description, order and
 * a list of per-level data, and each level is built through VillageBuildingLevel.levelFactories.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
  public class VillageBuildingInfo : IJSONEntity
  {
    public int id;

    public VillageBuildingInfo.Category category;

    public string name;

    public string shortName;

    public string description;

    public int order;

    public List<VillageBuildingLevel> levels = new List<VillageBuildingLevel>();

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      json.Get("id", ref id);
      json.Get("n", ref name);
      // The short name defaults to the full name, and only id 0 overrides it.
      shortName = name;
      if (id == 0)
      {
        shortName = "HQ";
      }

      // A missing or unknown "c" falls back to Buildings.
      category = json.GetEnum<VillageBuildingInfo.Category>("c", VillageBuildingInfo.Category.Buildings);
      json.Get("d", ref description);
      json.Get("o", ref order);
      levels.Clear();
      // GetList returns a new list built through the factory map, so each entry can be a
      // building-specific level subclass.
      levels = json.GetList<VillageBuildingLevel>("l", VillageBuildingLevel.levelFactories);
    }

    public string GetIcon()
    {
      // Example: "Gold Vault" gives "gold_vault".
      return name.ToLower().Replace(" ", "_");
    }

    public enum Category
    {

      Buildings,
      Plants,
      Decorations
    }
  }
}
