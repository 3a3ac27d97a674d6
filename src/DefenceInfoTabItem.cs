/*
 * Tab item that carries which defence info panel it stands for, INFO unless set otherwise.
 */
using UnityEngine;

public class DefenceInfoTabItem : TabItem 
{
	public Type type = Type.INFO;
	public enum Type
	{
		INFO,
		UNITS,
		BOOSTS
	}
}
