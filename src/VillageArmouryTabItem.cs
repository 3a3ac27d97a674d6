/*
 * A tab tagged as the armoury window's info or craft section.
 */
using UnityEngine;

public class VillageArmouryTabItem : TabItem 
{
	public enum Type
	{
		INFO,
		CRAFT,
	}
	
	public Type type;
}
