/*
 * Tracks one raid team's troops as they move from a level-sorted queue into play and then into
 * defeat. Init copies the starting troops, ActivateNextTroop moves the lowest-level remaining
 * troop into activeTroops, and OnTroopDefeated moves one out and stores a clone. Both raise
 * onUpdated.
 */
using System;
using System.Collections.Generic;
using Client;

public class CampRaidTeamInstance
{
    public string username = string.Empty;

    public List<UnitIndDef> allTroops = new List<UnitIndDef>();
    public List<UnitIndDef> remainingTroops = new List<UnitIndDef>();
    public List<UnitIndDef> activeTroops = new List<UnitIndDef>();
    public List<UnitIndDef> defeatedTroops = new List<UnitIndDef>();

    public event Action onUpdated;

    public void Init(List<UnitIndDef> initTroops)
    {
        allTroops = new List<UnitIndDef>(initTroops);
        remainingTroops = new List<UnitIndDef>(initTroops);

        // Ascending by level, e.g. levels 3,1,2 become 1,2,3; troops with equal levels may come
        // out in any order.
        remainingTroops.Sort((x, y) => x.level.CompareTo(y.level));
    }

    public UnitIndDef ActivateNextTroop()
    {
        // Expects at least one remaining troop.
        var troop = remainingTroops[0];
        remainingTroops.RemoveAt(0);
        activeTroops.Add(troop);

        if (onUpdated != null) onUpdated();

        return troop;
    }

    public void OnTroopDefeated(int troopId)
    {
        var obj = activeTroops.Find(obj2 => obj2.id == troopId);

        activeTroops.Remove(obj);
        defeatedTroops.Add(obj.Clone());

        if (onUpdated != null) onUpdated();
    }
}
