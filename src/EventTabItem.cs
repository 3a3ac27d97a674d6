/*
 * A tab item tagged with which event view it selects.
 */
using UnityEngine;
using Client;
using Client.Data;

public class EventTabItem : TabItem
{
	public enum Type
	{
		INFO,
		LEADERBOARD
	}

	public Type type;
}
