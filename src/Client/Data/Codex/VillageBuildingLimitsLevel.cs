/*
 * A building-limits tier. It reads how many gold vaults, crystal stores and storehouses are
 * allowed, plus the requirements for the tier.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
  public class VillageBuildingLimitsLevel : IJSONEntity
  {
    public int numGoldVaults;

    public int numCrystalStores;

    public int numStorehouses;

    public List<  Requirement> requirements = new List< Requirement>();

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      json.Get("numGoldVaults", ref numGoldVaults);
      json.Get("numCrystalStores", ref numCrystalStores);
      json.Get("numStorehouses", ref numStorehouses);
      // The requirements list is cleared before it is filled from "requirements".
      requirements.Clear();
      json.Get< Requirement>("requirements", ref requirements);
    }
  }
}
