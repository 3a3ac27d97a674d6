/*
 * Stores the start and end of a Lorian ally period and turns its activity into game modifiers.
 * While active it gives speed factors below 1, doubled mine capacity and extra builders; otherwise
 * it gives neutral values.
 */
using UnityEngine;
using Client;
using Client.Data.Codex;

namespace Client.Data
{
	public class LorianAllyDef : IJSONEncodable, IJSONEntity
	{
		public MongoDate until = new MongoDate();

		public MongoDate start = new MongoDate();

		public LorianAllyDef()
		{
		}

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get<MongoDate>("until", ref until);
			json.Get<MongoDate>("start", ref start);
		}
		public string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			json.Put("until", until);
			json.Put("start", start);
			return json.ConvertToJSON();
		}

		/// <summary>
		/// Whole seconds until the end, floored and never below 0.
		/// </summary>
		public int timeLeft
		{
			get
			{
				int num = Mathf.FloorToInt(ClientManager.client.SecondsUntil(until));
				if (num < 0)
				{
					num = 0;
				}
				return num;
			}
		}

		/// <summary>
		/// Compares whole server-adjusted seconds with the end; start is not consulted.
		/// </summary>
		public bool IsActive()
		{
			return ClientManager.client.serverAdjustedUTC.sec < until.sec;
		}

		/// <summary>
		/// Treats more than 999999 remaining seconds as permanent.
		/// </summary>
		public bool IsLifetime()
		{
			return timeLeft > 999999;
		}

		/// <summary>
		/// Returns a duration multiplier: a codex bonus of 0.25 gives 0.75, and an inactive ally
		/// gives 1.
		/// </summary>
		public float GetMineSpeedBonus()
		{
			if (IsActive())
			{
				return 1f - CodexGeneral.instance.GetLorianAlly().GetMineSpeedBonus();
			}
			return 1f;
		}

		public float GetMineCapacityMultiplier()
		{
			if (IsActive())
			{
				return 2f;
			}
			return 1f;
		}

		public float GetVillageSpeedBonus()
		{
			if (IsActive())
			{
				return 1f - CodexGeneral.instance.GetLorianAlly().GetVillageSpeedBonus();
			}
			return 1f;
		}

		public int GetAdditionalBuilders()
		{
			return IsActive() ? CodexGeneral.instance.GetLorianAlly().GetAdditionalBuilders() : 0;
		}
	}
}
