/*
 * Tab button in the apothecary window, tagged with which of three pages it opens.
 */
using UnityEngine;

public class VillageApothecaryTabItem : TabItem 
{
	public enum Type
	{
		INFO,
		CREATE,
		SCROLLS
	}

	public VillageApothecaryTabItem.Type type;
}
