/*
 * Carries an expedition, a count and a list of placeable definitions, empty by default, to a
 * window.
 */
using System.Collections.Generic;
using Client.Data;
using UnityEngine;

public class DefenceUpgradedMenuParams : Window2Params
{
    public ExpeditionDef expedition;
    public int count;
    public List<PlaceableDef> placeables = new List<PlaceableDef>();
}
