/*
 * A tab tagged with one of the architect window's three sections.
 */
using UnityEngine;

public class VillageArchitectTabItem : TabItem 
{
	public enum Type
	{
		INFO,
		PLACEABLES,
		BOOSTS
	}
	
	public Type type;
}
