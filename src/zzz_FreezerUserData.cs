/*
 * Client copy of a user's data, loaded from and saved to a FileKeyStore as JSON. Init must run
 * first to set the storage and load the saved text. PopulateFromJSON then accepts only JSON with a
 * higher syncId, queues it for saving and raises onUpdated. The queued text reaches storage only
 * when ProcessSaveStorage is called.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Data;

public class zzz_FreezerUserData : IJSONEncodable, IJSONEntity
{
	public string _id;
	public int syncId;

	public ProfileDef profile = new ProfileDef ();
	List<UserDefenceDef> defences = new List<UserDefenceDef> ();
	public InventoryDef inventory = new InventoryDef ();
	public MenagerieInventoryDef menagerie = new MenagerieInventoryDef();
	public ResourceCollectionDef resources = new ResourceCollectionDef ();
	public VillageDef village;
	public LogDef log = new LogDef();

	private bool isUpdating = false;
    private FileKeyStore storage;

    public event Action onUpdated;

    /// <summary>
    /// Setting dataStore only queues text here, while reading goes straight to storage, so a read
    /// before ProcessSaveStorage returns the older stored text.
    /// </summary>
    string queueDataStore = string.Empty;
    string dataStore
    {
        get
        {
            return this.storage.GetValue("FreezerUserDataStore", "{}");
        }
        set
        {
            this.queueDataStore = value;
        }
    }

    public void ProcessSaveStorage()
    {
        if (this.queueDataStore.Length > 0)
        {
            this.storage.SetValue("FreezerUserDataStore", this.queueDataStore);
            this.queueDataStore = string.Empty;
        }
    }

    /// <summary>
    /// Any stored text longer than five characters is replaced by "{}", which drops the saved data.
    /// </summary>
    public void Init2(FileKeyStore storage)
    {
        this.storage = storage;

        if (this.dataStore.Length > 5)
        {
            storage.SetValue("FreezerUserDataStore", "{}");
        }
    }

    public void Init(FileKeyStore storage)
    {
        this.syncId = -1;
        this.storage = storage;
        this.village = new VillageDef();

        // The gold cap is computed each time it is asked for: the logged-in client's village
        // storage limit, or 100 when logged out.
        this.resources.gold.GetMaxAmount = () =>
        {
            if (ClientManager.client.isLoggedIn)
                return ClientManager.client.userData.village.GetMaxGoldStorage();
            else
                return 100;
        };

        // With the default "{}" there is no syncId, so GetInt gives -1, which is not above the -1
        // set above, and nothing is loaded.
        this.PopulateFromJSON((JSONWrapper)this.dataStore);
    }

    public void Clear()
    {
        // Only the sync id and the stored file are reset; fields in memory keep their values.
        this.syncId = -1;
        this.storage.Delete();
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        int newSyncId = json.GetInt("syncId", -1);
        // Equal or older data is ignored: at syncId 5, incoming 5 is dropped and 6 is applied.
        if (newSyncId <= this.syncId)
        {
            return;
        }

        this.syncId = newSyncId;

        json.Get<ProfileDef>("profile", ref this.profile);
        json.Get<InventoryDef>("inventory", ref this.inventory);
        json.Get<MenagerieInventoryDef>("menagerie", ref this.menagerie);
        json.Get<ResourceCollectionDef>("resources", ref this.resources);
        json.Get<VillageDef>("village", ref this.village);
        json.Get<LogDef>("log", ref this.log);

        this.defences.Clear();
        // Defences come back keyed by region id. The keys are ignored, and each value goes through
        // ProcessOldXPCheck before it joins the list.
        Dictionary<string, UserDefenceDef> defenceDict = json.GetDictionary<UserDefenceDef>("defences");
        foreach (KeyValuePair<string, UserDefenceDef> pair in defenceDict)
        {
            pair.Value.ProcessOldXPCheck();
            defences.Add(pair.Value);
        }

		// The accepted JSON is queued for saving, not written yet.
		this.dataStore = json.ToString();

        if (this.onUpdated != null)
            this.onUpdated();
    }

    public virtual string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();
        json.Put("syncId", this.syncId);

        json.Put("profile", this.profile);
        json.Put("inventory", this.inventory);
        json.Put("menagerie", this.menagerie);
        json.Put("resources", this.resources);
        json.Put("village", this.village);
        json.Put("log", this.log);

        JSONWrapper defenceWrapper = new JSONWrapper();
        foreach(UserDefenceDef defence in defences)
        {
            // Defences are written as an object keyed by regionId, the shape that PopulateFromJSON
            // reads back.
            defenceWrapper.Put(defence.regionId, defence);
        }
        json.Put("defences", defenceWrapper);

        return json.ConvertToJSON();
    }

    public bool HasDoneIntroMine ()
    {
        return this.defences.Count > 0;
    }

   public void AddDefence(UserDefenceDef userDefence)
   {
       this.defences.Add(userDefence);
   }

   public UserDefenceDef GetDefenceByRegion(string regionId)
   {
       return this.defences.Find(obj => obj.regionId == regionId);
   }
    
   /// <summary>
   /// Returns the live list, so changes made by the caller alter this data.
   /// </summary>
   public List<UserDefenceDef> GetDefences()
   {
       return this.defences;
   }

   public int GetDefencesCount()
   {
       return this.defences.Count;
   }

   public void RepairDefence(string regionId)
   {
       UserDefenceDef defenceDef = this.GetDefenceByRegion(regionId);
       if (defenceDef != null)
       {
       }
   }

   public int GetDefenceSyncId(string region)
   {
       UserDefenceDef defDef = this.GetDefenceByRegion(region);
       if (defDef != null)
       {
           return defDef.syncId;
       }
       else
       {
           return -1;
       }
   }

   /// <summary>
   /// Every placeable of the upgraded type in every defence takes the new level, and that defence's
   /// localSyncId rises once per match, so two matches in one defence add 2.
   /// </summary>
   public void UpdatePlaceableStates(PlaceableStateDef upgradedPlaceableDef)
   {
       this.defences.ForEach(defence =>
       {
           defence.data.placeables.ForEach(placeableDef =>
           {
               if (placeableDef.type == upgradedPlaceableDef.placeableType)
               {
                   placeableDef.level = upgradedPlaceableDef.level;
                   defence.localSyncId++;
               }
           });
       });
   }

   public void RunIntervalUpdate()
   {
       this.defences.ForEach(defence =>
       {
           defence.RunIntervalUpdate();
       });

       this.village.RunBuildingUpdates();

       this.profile.CheckForUpdates();
   }
   
   public int GetBonusCredits()
   {
       return 0;
   }
}
