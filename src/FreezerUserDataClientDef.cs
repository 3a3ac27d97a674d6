/*
 * Keeps a user's profile, inventory, resources, village and defences in memory and persists them
 * as one JSON string in a file key store. Init loads the stored JSON into the fields, while
 * UpdateDataStore serializes them back. The setter only queues that text, and ProcessSaveStorage
 * later writes the queue to storage. The GetNew methods return only the parts marked changed, for
 * syncing, and RunIntervalUpdate drives periodic updates on the defences, village and profile.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using UnityEngine;
using Client.Data.Codex;

public class FreezerUserDataClientDef : IJSONEncodable, IJSONEntity
{
    /// <summary>
    /// Reads go straight to storage but writes only queue, so a newly assigned value is not seen by
    /// the getter until ProcessSaveStorage runs.
    /// </summary>
    private string dataStore
    {
        get
        {
            return storage.GetValue("FreezerUserDataStoreClient", "{}");
        }
        set
        {
            queueDataStore = value;
        }
    }

    private FileKeyStore storage = null;

    public string _id = null;

    public int syncId = -1;

    public event Action onUpdated;

    public ProfileDef profile = new ProfileDef();

    private List<UserDefenceDef> defences = new List<UserDefenceDef>();

    public InventoryDef inventory = new InventoryDef();

    public ResourceCollectionDef resources = new ResourceCollectionDef();

    public VillageDef village = new VillageDef();

    private string queueDataStore = string.Empty;

    private bool isUpdating = false;

    public void ProcessSaveStorage()
    {
        // An empty queue means nothing is pending; clearing it after the write means each queued
        // value is written once.
        if (queueDataStore.Length > 0)
        {
            storage.SetValue("FreezerUserDataStoreClient", queueDataStore);
            queueDataStore = string.Empty;
        }
    }

    public void Init(FileKeyStore storage)
    {
        syncId = -1;
        this.storage = storage;
        // Gold's cap comes from the village while the client is logged in, otherwise it is 100.
        resources.gold.GetMaxAmount = () => ClientManager.client.isLoggedIn ? ClientManager.client.userData.village.GetMaxGoldStorage() : 100;
        // Storage must be assigned first, since dataStore reads from it.
        PopulateFromJSON(dataStore);
    }

    public void Clear()
    {
        syncId = -1;
        storage.Delete();
    }

    public ProfileDef GetNewProfile()
    {
        // Returns null when nothing changed, so callers send only changed parts.
        return profile.HasChanged() ? profile : null;
    }

    public InventoryDef GetNewInventory()
    {
        return inventory.localSyncId > 0 ? inventory : null;
    }

    public ResourceCollectionDef GetNewResources()
    {
        return resources.localSyncId > 0 ? resources : null;
    }

    public VillageDef GetNewVillage()
    {
        return village.localSyncId > 0 ? village : null;
    }

    public List<UserDefenceDef> GetNewDefences()
    {
        List<UserDefenceDef> list = new List<UserDefenceDef>();
        foreach (UserDefenceDef defence in defences)
        {
            if (defence.localSyncId > 0)
            {
                // This also bumps syncId on every call without resetting localSyncId, so two calls
                // bump a changed defence twice.
                defence.syncId++;
                list.Add(defence);
            }
        }
        return list;
    }

    public void UpdateDataStore()
    {
        dataStore = ConvertToJSON();
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("syncId", ref syncId);
        json.Get("profile", ref profile);
        json.Get("inventory", ref inventory);
        json.Get("resources", ref resources);
        json.Get("village", ref village);
        // Clearing first makes the stored dictionary replace the defences rather than add to them.
        defences.Clear();
        Dictionary<string, UserDefenceDef> dictionary = json.GetDictionary<UserDefenceDef>("defences");
        if (dictionary != null)
        {
            foreach (KeyValuePair<string, UserDefenceDef> item in dictionary)
            {
                defences.Add(item.Value);
            }
        }
        // Re-queues the loaded JSON, so the next ProcessSaveStorage writes it back even if nothing
        // changed.
        dataStore = json.ToString();
        if (this.onUpdated != null)
        {
            this.onUpdated();
        }
    }

    public virtual string ConvertToJSON()
    {
        JSONWrapper jSONWrapper = new JSONWrapper();
        jSONWrapper.Put("syncId", syncId);
        jSONWrapper.Put("profile", profile);
        jSONWrapper.Put("inventory", inventory);
        jSONWrapper.Put("resources", resources);
        jSONWrapper.Put("village", village);
        JSONWrapper jSONWrapper2 = new JSONWrapper();
        foreach (UserDefenceDef defence in defences)
        {
            // Keys are regionId; PopulateFromJSON drops the keys and keeps only the values.
            jSONWrapper2.Put(defence.regionId, defence);
        }
        jSONWrapper.Put("defences", jSONWrapper2);
        return jSONWrapper.ConvertToJSON();
    }

    public void AddDefence(UserDefenceDef userDefence)
    {
        // Marks the defence as changed so GetNewDefences returns it.
        userDefence.localSyncId = 1;
        defences.Add(userDefence);
    }

    public List<UserDefenceDef> GetDefences()
    {
        // Returns the live list, so caller edits change this object's defences.
        return defences;
    }

    public int GetDefencesCount()
    {
        return defences.Count;
    }

    public void RunIntervalUpdate()
    {
        defences.ForEach(delegate(UserDefenceDef defence)
        {
            defence.RunIntervalUpdate();
        });
        village.RunBuildingUpdates();
        profile.CheckForUpdates();
    }
}
