/*
 * Keeps the shared catalogue of market items, loaded and cached the same way as the other codex
 * classes, with OnUpdate raised after each load. The visible-item queries filter the catalogue
 * through Requirement.HasRequirements against the current client's user data, so their results
 * depend on the player's state at the moment they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexMarket : IJSONEntity
	{
		public static readonly CodexMarket instance = new CodexMarket();

		private List<MarketItemInfo> items = new List<MarketItemInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexMarket", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexMarket", value); }
		}

		public CodexMarket()
		{
			if (!string.IsNullOrEmpty(cache))
			{
				PopulateFromJSON(new JSONWrapper(cache));
			}
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			if (json == null)
			{
				throw new UnityException("NOPE");
			}

			version = json.GetInt("version", 0);

			items.Clear();
			json.Get<MarketItemInfo>("items", ref items);

			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public List<MarketItemInfo> GetAllItems()
		{
			// Returns the live list, including items whose visibility requirements the player
			// doesn't meet.
			return items;
		}

		public List<MarketItemInfo> GetVisibleItems()
		{
			// Requirements are checked on each call against ClientManager.client.userData, which
			// must already be set; a new list is built every time.
			return items.FindAll(item => Requirement.HasRequirements(ClientManager.client.userData, item.visRequirements));
		}

		public List<MarketItemInfo> GetVisibleItemsByCategory(MarketItemInfo.Category category)
		{
			return items.FindAll(item => item.category == category && Requirement.HasRequirements(ClientManager.client.userData, item.visRequirements));
		}

		public MarketItemInfo GetItemByItemId(int id)
		{
			// Matches the itemId field, not the position in the list; returns the default value
			// when no item matches.
			return items.Find(x => x.itemId == id);
		}

		private void RaiseUpdateEvent()
		{
			if (OnUpdate != null)
			{
				OnUpdate.Invoke();
			}
		}
	}
}
