/*
 * A defence layout: a list of placeables plus an ordered list of terrain sections. Placeables are
 * loaded through a map from type tag to subclass, so subclasses like the ambush def come back as
 * their own type. Terrain is built by appending to sections, starting with "Start" and ending with
 * an end id. CreateTerrain picks sections by weight, CreateRandomTerrain picks them uniformly from
 * a fixed pool, and CreateTestTerrain uses a fixed list. Saving drops CrystalOutcrop placeables
 * from the live list before it writes.
 */
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data
{
  public class DefenceDataDef :  IJSONEncodable, IJSONEntity
  {
    /// <summary>
    /// The pool of section ids that CreateRandomTerrain picks from uniformly.
    /// </summary>
    private static List<string> possibleIDs;

    public List<PlaceableDef> placeables = new List<PlaceableDef>();

    public List<TerrainSectionDef> sections = new List<TerrainSectionDef>();

    protected JSONWrapper baseJson;

    /// <summary>
    /// Maps the "__type" strings that placeables write to constructors for their classes.
    /// </summary>
    private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys;

    static DefenceDataDef()
    {
        List<string> list = new List<string>();
        list.Add("A");
        list.Add("G");
        list.Add("K");
      possibleIDs = list;
      DefenceDataDef.factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>();
      DefenceDataDef.factorys.Add("Freezer\\data\\defence\\PlaceableDef", () =>
      {
        return new PlaceableDef();
      });
      DefenceDataDef.factorys.Add("Freezer\\data\\defence\\ForestTowerPlaceableDef", () =>
      {
        return new ForestTowerPlaceableDef();
      });
      DefenceDataDef.factorys.Add("Freezer\\data\\defence\\AmbushPlaceableDef", () =>
      {
        return new AmbushPlaceableDef();
      });
    }

    /// <summary>
    /// Picks numSections sections in two stages: first a group by group weight, then a section
    /// inside that group by section weight. It appends them between "Start" and a region end id,
    /// and gives each one a random seed.
    /// </summary>
    public void CreateTerrain(string region, int numSections, List<SectionWeightGroup> sectionGroupWeights)
    {
        List<string> sectionIds;
        int totalWeight;
        List<SectionWeightGroup> groups;
        SectionWeightGroup groupCopy;
        int groupRoll;
        int groupCumulative;
        int sectionCumulative;
        List<string> startIds = new List<string>();
        startIds.Add("Start");
      sectionIds = startIds;
      totalWeight = 0;
        groups = new List<SectionWeightGroup>();
      // Groups are cloned so that count changes and removals stay in this run's working list and
      // do not touch the caller's groups.
      foreach (SectionWeightGroup sourceGroup in sectionGroupWeights)
      {
        totalWeight += sourceGroup.weight;
        groupCopy = sourceGroup.Clone();
        groups.Add(groupCopy);
      }
      for (; numSections > 0; --numSections)
      {
        // The integer Random.Range excludes its upper bound. Example: weights 3 and 1 give a total
        // of 4, so a roll of 0-2 picks the first group and a roll of 3 picks the second.
        groupRoll = UnityEngine.Random.Range(0, totalWeight);
        groupCumulative = 0;
        int groupIndex = 0;
        while (groupIndex < groups.Count)
        {
          SectionWeightGroup group = groups[groupIndex];
          groupCumulative += group.weight;
          if (groupCumulative > groupRoll)
          {
            // The section total is summed again on every pass because sections that reach their
            // max are removed.
            int sectionTotal = 0;
            int sumIndex = 0;
            while (sumIndex < group.sections.Count)
            {
              SectionWeightInfo section = group.sections[sumIndex];
              sectionTotal += section.weight;
              ++sumIndex;
            }
            int sectionRoll = UnityEngine.Random.Range(0, sectionTotal);
            sectionCumulative = 0;
            int sectionIndex = 0;
            while (sectionIndex < group.sections.Count)
            {
              SectionWeightInfo section = group.sections[sectionIndex];
              sectionCumulative += section.weight;
              if (sectionCumulative > sectionRoll)
              {
                sectionIds.Add(section.id);
                ++group.count;
                ++section.count;
                // A max of 0 means no limit. When a section reaches its max it leaves its group.
                // When a group reaches its max it leaves the list and its weight is taken off
                // totalWeight, so later rolls only cover the groups still there.
                if (section.max > 0 && section.count >= section.max)
                  group.sections.Remove(section);
                if (group.max > 0 && group.count >= group.max)
                {
                  totalWeight -= group.weight;
                  groups.Remove(group);
                  // Both branches break right after any removal, so no loop goes on over a list
                  // that has just changed.
                  break;
                }
                else
                {
                    break;
                }
              }
              ++sectionIndex;
            }
            // If groups runs empty, nothing passes the cumulative test and that iteration adds no
            // section.
            break;
          }
          ++groupIndex;
        }
      }
      // Example: region "a" gives the end id "End_RA".
      sectionIds.Add("End_R" + region.ToUpper());
      // Sections are appended to the existing list and not cleared first. Each seed falls in 0 to
      // int.MaxValue - 1.
      sectionIds.ForEach(obj =>
      {
        this.sections.Add(new TerrainSectionDef()
        {
          id = obj,
          seed = UnityEngine.Random.Range(0, int.MaxValue)
        });
        });
    }

    /// <summary>
    /// Picks each middle section uniformly from possibleIDs and ends with "End". These sections get
    /// no seed.
    /// </summary>
    public void CreateRandomTerrain(string region, int numSections)
    {
      List<string> startIds = new List<string>();
      startIds.Add("Start");
      List<string> sectionIds = startIds;
      for (; numSections > 0; --numSections)
      {
        sectionIds.Add(DefenceDataDef.possibleIDs[UnityEngine.Random.Range(0, DefenceDataDef.possibleIDs.Count)]);
      }
      sectionIds.Add("End");
      sectionIds.ForEach(obj => this.sections.Add(new TerrainSectionDef()
      {
        id = obj
      }));
    }

    public void CreateTestTerrain()
    {
      List<string> testIds = new List<string>();
      testIds.Add("Start");
      testIds.Add("A");
      testIds.Add("A");
      testIds.Add("A");
      testIds.Add("End");
      List<string> sectionIds = testIds;
      // Only this builder clears sections before adding.
      this.sections.Clear();
      sectionIds.ForEach(obj => this.sections.Add(new TerrainSectionDef()
      {
        id = obj
      }));
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      this.placeables.Clear();
      // Each placeable in "p" is built through factorys, so the saved type tag decides its
      // subclass.
      this.placeables = json.GetList<PlaceableDef>("p", DefenceDataDef.factorys);
      this.sections.Clear();
      json.Get<TerrainSectionDef>("s", ref this.sections);
    }

    public virtual string ConvertToJSON()
    {
      this.baseJson = new JSONWrapper();
      this.CreateJSON();
      return this.baseJson.ConvertToJSON();
    }

    protected virtual void CreateJSON()
    {
      // This removes CrystalOutcrop placeables from the object itself, so they are gone from
      // placeables after saving too, and not only from the output.
      this.placeables.RemoveAll(obj => obj.type == PlaceableInfo.Type.CrystalOutcrop);
      this.baseJson.Put<PlaceableDef>("p", this.placeables);
      this.baseJson.Put<TerrainSectionDef>("s", this.sections);
    }
  }
}
