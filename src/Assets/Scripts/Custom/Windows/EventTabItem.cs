using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Exceptions;

public class EventTabItem : TabItem
{
	public enum Type
	{
		INFO,
		LEADERBOARD
	}

	public Type type;
}
