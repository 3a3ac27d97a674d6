/*
 * One player XP level entry. It reads the XP threshold, gold and crystal amounts, slot counts,
 * health and a list of bonus item defs, each under a short key.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
  public class XPLevel : IJSONEntity
  {
    public int id;

    public int xp;

    public int gold;

    public int crystal;

    public int partySlots;

    public int itemSlots;

    public int buffSlots;

    public int health;

    public List<ItemDef> bonusItems = new List<ItemDef>();

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
      json.Get("xp", ref xp);
      json.Get("g", ref gold);
      json.Get("c", ref crystal);
      json.Get("pS", ref partySlots);
      json.Get("iS", ref itemSlots);
      json.Get("bS", ref buffSlots);
      // The bonus item list is cleared before it is filled from "bI".
      bonusItems.Clear();
      json.Get<ItemDef>("bI", ref bonusItems);
      json.Get("h", ref health);
    }
  }
}
