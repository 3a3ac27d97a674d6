using UnityEngine;

/// <summary>
/// The tabs on the craft menu for the apothecary
/// </summary>
public class VillageApothecaryCreateTabItem : TabItem 
{
	/// <summary>
	/// Category this tab selects; SelectTabByType matches on it.
	/// </summary>
	public Type type;

	/// <summary>
	/// Category a tab shows
	/// </summary>
	public enum Type
	{
		HEALTH,
		ATTACK,
		TOTEMS,
		MISC
	}
}
