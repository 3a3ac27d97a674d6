/*
 * Tags a barracks tab with the panel it stands for.
 */
using UnityEngine;

public class VillageBarracksTabItem : TabItem {

	public Type type;
	
	public enum Type
	{
		INFO,
		RECRUIT,
		UPGRADE
	};
}
