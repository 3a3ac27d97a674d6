/*
 * Keeps a list of pending actions and purchases with a sync id, saved as JSON under its own
 * storage key. Process applies gold and crystal grant actions to the user's resources and drops
 * them from the list. Any removal goes through OnStuffUpdated, which increments localSyncId,
 * raises onUpdated and queues a save that ProcessSaveStorage writes later.
 */
using Client.Data;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Client.Data
{
	public class FreezerUserDataDispoDef:IJSONEncodable, IJSONEntity
	{
		public int localSaveSyncId;

		public event Action onUpdated;

		private string dataStore
		{
			get
			{
				return storage.GetValue("FreezerUserDataStoreDispo", "{}");
			}
			set
			{
				queueDataStore = value;
			}
		}

		public int syncId = 0;

		public int localSyncId = 0;

		private FileKeyStore storage;

		public List<DispoAction> actions = new List<DispoAction>();

		public List<FreezerPurchase> purchases = new List<FreezerPurchase>();

		private string queueDataStore = string.Empty;

		public void ProcessSaveStorage()
		{
			if (queueDataStore.Length > 0)
			{
				storage.SetValue("FreezerUserDataStoreDispo", queueDataStore);
				queueDataStore = string.Empty;
			}
		}

		/// <summary>
		/// Resets syncId to -1 before loading the stored JSON, which defaults to "{}".
		/// </summary>
		public void Init(FileKeyStore storage)
		{
			syncId = -1;
			this.storage = storage;
			PopulateFromJSON(dataStore);
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			actions.Clear();
			json.Get("syncId", ref syncId);
			json.Get("a", ref actions);
			purchases.Clear();
			json.Get("p", ref purchases);
		}

		public virtual string ConvertToJSON()
		{
			JSONWrapper jSONWrapper = new JSONWrapper();
			jSONWrapper.Put("syncId", syncId);
			jSONWrapper.Put("a", actions);
			jSONWrapper.Put("p", purchases);
			return jSONWrapper.ConvertToJSON();
		}

		public void RemoveAction(DispoAction action)
		{
			actions.Remove(action);
			OnStuffUpdated();
		}

		public void RemovePurchase(FreezerPurchase purchase)
		{
			purchases.Remove(purchase);
			OnStuffUpdated();
		}

		private void OnStuffUpdated()
		{
			Debug.Log("DispoDef.OnStuffUpdated");
			// Counts local changes since the last ResetSync.
			localSyncId++;
			if (this.onUpdated != null)
			{
				this.onUpdated();
			}
			queueDataStore = ConvertToJSON();
		}

		public void UpdateDataStore()
		{
			dataStore = ConvertToJSON();
		}

		public void ResetSync()
		{
			localSyncId = 0;
		}

		public void Process()
		{
			Debug.Log("DispoDef.Process() - actions:" + actions.Count);
			// After the reverse, walking indexes from last to first handles actions in their
			// original order, and RemoveAt leaves the indexes not yet visited valid. Example: [A,
			// B, C] becomes [C, B, A] and A is handled first; actions that are kept stay in
			// reversed order.
			actions.Reverse();
			int num = actions.Count - 1;
			// Starting size; a smaller final count means an action was applied and the list must
			// be saved.
			int count = actions.Count;
			for (; num >= 0; num--)
			{
				DispoAction dispoAction = actions[num];
				switch (dispoAction.type)
				{
				case DispoAction.Type.GiveGold:
					ClientManager.client.userData.resources.gold.AddAmount((int)dispoAction.amount1, true);
					actions.RemoveAt(num);
					break;
				case DispoAction.Type.GiveCrystal:
					ClientManager.client.userData.resources.crystal.AddAmount((int)dispoAction.amount1);
					actions.RemoveAt(num);
					break;
				}
			}
			if (actions.Count < count)
			{
				OnStuffUpdated();
			}
		}
	}
}
