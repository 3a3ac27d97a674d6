/*
 * A tab that carries the placeable category it selects.
 */
using UnityEngine;
using Client.Data.Codex;

public class VillageArchitectPlaceablesTabItem : TabItem
{
	public PlaceableInfo.Category category;
}
