/*
 * Criteria objects that check the player's progress: a completed quest by id, and headquarters or
 * hero level against a target level. The two level criteria inherit StringOperate, which turns an
 * operator string into an integer comparison. Each criterion takes its fields from JSON through
 * PopulateFromJSON, then IsMet reads the logged-in client's user data each time it is called. Call
 * does nothing in any of them.
 */
using System;
using UnityEngine;
using Client;
using Client.Data;

[System.Serializable]
public class OperatorCriteria
{
	public OperatorCriteria()
	{ }

	/// <summary>
	/// Compares the live value a against the target b. For example, op "&gt;=" with a = 3 and b = 5
	/// gives false. Any string not listed, including the default "=", falls through to equality.
	/// </summary>
	public bool StringOperate(string op, int a, int b)
	{
		if (op == "!=")
			return a != b;
		if (op == "<=")
			return a <= b;
		if (op == ">=")
			return a >= b;
		if (op == "<")
			return a < b;
		if (op == ">")
			return a > b;
		return a == b;
	}
}

[System.Serializable]
public class QuestCompletedCriteria : ICriteria,IJSONEntity
{
	public int id;

	public QuestCompletedCriteria()
	{ }

	public void Call()
	{
	}

	public bool IsMet()
	{
		// Met only when id is in the completed missions list.
		return ClientManager.client.userData.missions.missionsCompleted.Contains(id);
	}

	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("id", ref id);
	}
}

[System.Serializable]
public class HeadquartersLevelCriteria : OperatorCriteria,ICriteria,IJSONEntity
{
	public int level;
	public string op = "=";

	public HeadquartersLevelCriteria()
	{ }

	public void Call()
	{
	}

	public bool IsMet()
	{
		VillageBuildingDef hq = ClientManager.client.userData.village.GetHeadquarters();
		// With no headquarters the criterion fails whatever the operator, even "<".
		if (hq != null)
			return StringOperate(op, hq.level, level);
		else
			return false;
	}
	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("level", ref level);
		json.Get("operator", ref op);
	}
}

[System.Serializable]
public class HeroLevelCriteria : OperatorCriteria,ICriteria,IJSONEntity
{
	public int level;
	public string op = "=";

	public HeroLevelCriteria()
	{ }

	public void Call()
	{
	}

	public bool IsMet()
	{
		// Uses the id of the hero's current level as the level number, so op "<" with level 10 is
		// met while that id is below 10.
		return StringOperate(op, ClientManager.client.userData.resources.xpStatus.currentLevel.id, level);
	}

	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("level", ref level);
		json.Get("operator", ref op);
	}
}
