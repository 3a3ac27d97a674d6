/*
 * A tab tagged with the storehouse view it opens, info or inventory.
 */
using UnityEngine;
using System;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageStorehouseTabItem : TabItem {
	
	public enum Type {
		INFO,
		INVENTORY
	}
	
	public Type type;
}
