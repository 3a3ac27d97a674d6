/*
 * The shared data for one building level: build time, requirements and costs. The static factory
 * map ties short type codes to level subclasses. VillageBuildingInfo passes this map to GetList,
 * so each level entry becomes the matching subclass. Every subclass then calls this
 * PopulateFromJSON before it reads its own underscore-prefixed keys.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
  public class VillageBuildingLevel : IJSONEntity
  {
    public int time;

    public List< Requirement> requirements = new List<  Requirement>();

    public List<Cost> costs = new List<Cost>();

    /// <summary>
    /// The static constructor fills this map once, before the class is first used. Adding a second
    /// entry with a key already present would throw from Dictionary.Add.
    /// </summary>
    public static Dictionary<string, JSONWrapper.GetDefaultEntity> levelFactories;

    public VillageBuildingLevel()
    {
    }

    static VillageBuildingLevel()
    {
      VillageBuildingLevel.levelFactories = new Dictionary<string, JSONWrapper.GetDefaultEntity>();
      // The empty-string key builds the plain base level, which has no extra fields.
      VillageBuildingLevel.levelFactories.Add(string.Empty, () =>
      {
        return new VillageBuildingLevel();
      });
      VillageBuildingLevel.levelFactories.Add("ATL", () =>
      {
        return new AllianceTowerLevel();
      });
      VillageBuildingLevel.levelFactories.Add("ArL", () =>
      {
        return new ArchitectLevel();
      });
      VillageBuildingLevel.levelFactories.Add("BaL", () =>
      {
        return new BarracksLevel();
      });
      VillageBuildingLevel.levelFactories.Add("FEL", () =>
      {
        return new ForestEmissaryLevel();
      });
      VillageBuildingLevel.levelFactories.Add("GVL", () =>
      {
        return new GoldVaultLevel();
      });
      VillageBuildingLevel.levelFactories.Add("HQL", () =>
      {
        return new HeadquartersLevel();
      });
      VillageBuildingLevel.levelFactories.Add("MTL", () =>
      {
        return new MageTowerLevel();
      });
      VillageBuildingLevel.levelFactories.Add("MeL", () =>
      {
        return new MenagerieLevel();
      });
      VillageBuildingLevel.levelFactories.Add("StL", () =>
      {
        return new StorehouseLevel();
      });
      VillageBuildingLevel.levelFactories.Add("TCL", () =>
      {
        return new TrainingCampLevel();
      });
      VillageBuildingLevel.levelFactories.Add("AmL", () =>
      {
        return new ArmouryLevel();
      });
      VillageBuildingLevel.levelFactories.Add("ApL", () =>
      {
        return new ApothecaryLevel();
      });
      VillageBuildingLevel.levelFactories.Add("VPL", () =>
      {
        return new VillagePlantLevel();
      });
    }

    /// <summary>
    /// Subclasses call this first, then read their own keys from the same wrapper.
    /// </summary>
    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      json.Get("t", ref time);
      json.Get< Requirement>("r", ref requirements);
      json.Get<Cost>("c", ref costs);
    }
  }
}
