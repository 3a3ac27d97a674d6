using UnityEngine;
using System;

using Unit = Client.Unit;
using UnitType = Client.Data.Codex.UnitType;

public class VillageStorehouseTabItem : TabItem {
	
	public enum Type {
		INFO,
		INVENTORY
	}
	
	public Type type;
}
