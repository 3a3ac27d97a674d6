/*
 * Owns the player's list of village building defs, saves and loads it, and is the entry point for
 * building, upgrading, finishing and cancelling them. It subscribes to each building's
 * OnStatusChange and onUpdated, so any change bumps localSyncId and raises OnUpdated. Concurrent
 * builds and upgrades are limited by the builder count in CodexVillage. Gold and inventory
 * capacity are summed from the current level data of the built buildings. RunBuildingUpdates
 * drives each building's timers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class VillageDef : IJSONEncodable
    {
        public event Action OnUpdated;
        /// <summary>
        /// Incremented by every village change and by IncSyncId, and set to zero by ResetSync.
        /// </summary>
        public int localSyncId = 0;
        public int localSaveSyncId = 0;

        public List<VillageBuildingDef> buildings = new List<VillageBuildingDef>();
        public List<int> buildingsDiscovered = new List<int>();

        public virtual void PopulateFromJSON(JSONWrapper json)
        {
            // Old defs are unsubscribed before the list is replaced, so they no longer call back
            // into this village.
            buildings.ForEach(building => building.OnStatusChange -= HandleOnStatusChange);
            buildings.ForEach(building => building.onUpdated -= HandleOnBuildingUpdated);
            buildings.Clear();
            // factorys maps each saved "__type" tag to a constructor, so every building comes back
            // as its own subclass.
            buildings = json.GetList<VillageBuildingDef>("b", factorys);
            buildings.ForEach(building => building.OnStatusChange += HandleOnStatusChange);
            buildings.ForEach(building => building.onUpdated += HandleOnBuildingUpdated);

            CheckBuildingLimits();
            buildingsDiscovered.Clear();
            json.Get("bD", ref buildingsDiscovered);
        }

        public virtual string ConvertToJSON()
        {
            JSONWrapper json = new JSONWrapper();

            json.Put<VillageBuildingDef>("b", buildings);
            json.Put("bD", buildingsDiscovered);
            return json.ConvertToJSON();
        }

        public bool IsEmpty()
        {
            return buildings.Count == 0;
        }

        //Find first building of id
        public VillageBuildingDef FindBuilding(int id)
        {
            return buildings.Find(obj => obj.id == id);
        }

        public bool CanBuildOrUpgradeBuilding()
        {
            // For example, with 2 builders and 1 building under construction this is true. With 2
            // busy buildings it is false.
            return GetCurrentBuildingProcesses() < CodexVillage.instance.GetNumBuilders();
        }

        public VillageBuildingDef GetCurrentBuildingOrUpgrade()
        {
            // Returns the first building that is building or upgrading. Processing buildings are
            // not counted, here or in GetCurrentBuildingProcesses.
            return buildings.Find(obj => obj.status.type == VillageBuildingStatusDef.Type.Building || obj.status.type == VillageBuildingStatusDef.Type.Upgrading);
        }

        public int GetCurrentBuildingProcesses()
        {
            return buildings.FindAll(obj => obj.status.type == VillageBuildingStatusDef.Type.Building || obj.status.type == VillageBuildingStatusDef.Type.Upgrading).Count;
        }

        //Build
        public VillageBuildingDef AddBuilding(VillageBuildingInfo villageBuildingInfo)
        {
            TrackingManager.Track("VillageBuildBuilding", villageBuildingInfo.id);
            TrackingManager.TrackGAEvent("Village", "Build Building", villageBuildingInfo.name);

			if (villageBuildingInfo.id == VillageBuildingIDs.HEADQUARTERS) {
				TrackingManager.Track ("CompleteQuest", "Build Headquarters");
			}
			TrackingManager.TrackUnity("VillageBuildBuilding", new Dictionary<string, object>()
				{
					{ "building", villageBuildingInfo.name}
				});

            // Creates the subclass that matches the codex id. The id is then set explicitly on the
            // new def.
            VillageBuildingDef def = CreateDefinition(villageBuildingInfo.id);
            def.id = villageBuildingInfo.id;
            // -1 marks the building as not yet built until CompleteBuild raises it to 0.
            def.level = -1;
            def.position = new HexVector(0, 0, 0, 1, 1);
            def.rotation = 180;
            def.CheckForCodexContent();
            // Starts the timed construction. The def is Unbuilt at this point, so Build always
            // runs.
            def.Build();

            buildings.Add(def);

            // Charges the level-0 costs, the same list Build copied into initCosts.
            Cost.SpendCosts(ClientManager.client.userData, def.GetInfo().levels[0].costs, "Building " + villageBuildingInfo.name);

            // Only the status event is subscribed here.
            def.OnStatusChange += HandleOnStatusChange;
            OnVillageUpdated();

            return def;
        }

        public void UpgradeBuilding(VillageBuildingDef villageBuildingDef)
        {
            // Costs and tracking apply only when the upgrade actually started.
            bool upgraded = villageBuildingDef.Upgrade();
            if (upgraded)
            {
                TrackingManager.Track("VillageUpgradeBuilding", villageBuildingDef.id);
                TrackingManager.TrackGAEvent("Village", "Upgrade Building", villageBuildingDef.GetInfo().name + " Level " + (villageBuildingDef.displayLevel + 1));
                TrackingManager.TrackUnity("VillageUpgradeBuilding", new Dictionary<string, object>()
                {
                    {"building", villageBuildingDef.GetInfo().name},
                    {"level", villageBuildingDef.displayLevel + 1}
                });
                // The level has not changed yet, so GetNextLevelInfo is the target level that
                // Upgrade used for its timer.
                Cost.SpendCosts(ClientManager.client.userData, villageBuildingDef.GetNextLevelInfo().costs, "Upgrading " + villageBuildingDef.GetInfo().name + " to L" + (villageBuildingDef.displayLevel + 1));
                OnVillageUpdated();
            }
        }

        public void FinishBuildingAction(VillageBuildingDef villageBuildingDef)
        {
            // Setting end one second in the past makes Update see SecondsUntil <= 0 and complete
            // the action at once.
            villageBuildingDef.status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(-1);
            villageBuildingDef.Update();
        }

        public void CancelBuildingAction(VillageBuildingDef villageBuildingDef)
        {
            villageBuildingDef.CancelCurrentAction();

            // A cancelled first build leaves the level at -1, so the def is dropped. A cancelled
            // upgrade keeps the building.
            if (villageBuildingDef.level < 0)
            {
                // Remove canceled first level
                buildings.Remove(villageBuildingDef);
            }
        }

        public void ApplyLorianAlly()
        {
            float lorianAllyBoost = ClientManager.client.userData.stats.lorianAllyDef.GetVillageSpeedBonus();
            //Apply running build times
            foreach (VillageBuildingDef villageBuildingDef in buildings)
            {
                // Full duration of each building's current action in seconds, multiplied by the
                // bonus. For example, 600 seconds and a bonus of 0.1 give 60, which is passed to
                // end.AddSeconds as -60.
                float seconds = (float)villageBuildingDef.status.end.sec - (float)villageBuildingDef.status.start.sec;
                seconds = seconds * lorianAllyBoost;
                villageBuildingDef.status.end.AddSeconds(-seconds);

            }
        }

        private void HandleOnStatusChange(VillageBuildingStatusChange statusChange)
        {
            // Leaving Building or Upgrading, by completion or by cancel, counts as finished here.
            if (statusChange.oldStatus == VillageBuildingStatusDef.Type.Building || statusChange.oldStatus == VillageBuildingStatusDef.Type.Upgrading)
            {
                OnBuildingCompleted(statusChange.buildingDef);
            }

            // Gold listeners are told to refresh on every building status change.
            ClientManager.client.userData.resources.gold.OnUpdated();
            OnVillageUpdated();
        }

        private void HandleOnBuildingUpdated()
        {
            OnVillageUpdated();
        }

        private void OnBuildingCompleted(VillageBuildingDef buildingDef){
            if(buildingDef.GetInfo().id == VillageBuildingIDs.HEADQUARTERS){
                CheckBuildingLimits();
            }
        }

        private void OnVillageUpdated()
        {
            // Every change raises the sync counter before listeners are told.
            localSyncId++;
            if (OnUpdated != null)
            {
                OnUpdated();
            }
        }

        private int GetPlantLimit()
        {
            return 3;
        }

        protected void CheckBuildingLimits()
        {
        }



        public List<VillageBuildingDef> GetBuildingsById(int id)
        {
            return GetBuildingsById(id, true);
        }

        public List<VillageBuildingDef> GetBuildingsById(int id, bool isBuiltCheck)
        {
            // With isBuiltCheck set, buildings still at level -1 are left out, so GetLevelInfo on
            // the results never gets a negative level.
            return buildings.FindAll(obj => obj.id == id && (isBuiltCheck ? obj.level >= 0 : true));
        }

        public VillageBuildingDef GetBuildingById(int id)
        {
            return buildings.Find(obj => obj.id == id);
        }

        public List<VillageBuildingDef> GetBuildings()
        {
            return buildings;
        }

        public VillageBuildingDef GetHeadquarters()
        {
            return FindBuilding(0);
        }

        public ArchitectDef GetArchitect()
        {
            // Lookups by fixed id. The cast gives null if no building has that id or the stored
            // def is not that subclass.
            return FindBuilding(4) as ArchitectDef;
        }

        public MageTowerDef GetMageTower()
        {
            return FindBuilding(7) as MageTowerDef;
        }


        public TrainingCampDef GetTrainingCamp()
        {
            return FindBuilding(3) as TrainingCampDef;
        }

        public BarracksDef GetBarracks()
        {
            return FindBuilding(2) as BarracksDef;
        }

        public ArmouryDef GetArmoury()
        {
            return FindBuilding(6) as ArmouryDef;
        }

        public ApothecaryDef GetApothecary()
        {
            return FindBuilding(9) as ApothecaryDef;
        }

        public int GetMaxBuildingsByType(int id)
        {
            // Gives 1 for every id.
            return 1;
        }

        /// <summary>
        /// Guards against re-entry. A level check can raise onUpdated and then OnUpdated, whose
        /// listeners might call this method again while the loop is running. That nested call is
        /// skipped.
        /// </summary>
        private bool isCheckingLevels = false;
        public void CheckLevelNotifications()
        {
            if (!isCheckingLevels)
            {
                isCheckingLevels = true;
                foreach (VillageBuildingDef building in buildings)
                {
                    building.CheckLevelNotification();
                }        
                isCheckingLevels = false;
            }
        }

        /// <summary>
        /// Sums the gold capacity of every built headquarters (id 0) and gold vault (id 1). For
        /// example, 1000 plus 500 gives 1500.
        /// </summary>
        public int GetMaxGoldStorage()
        {
            int totalStorage = 0;

            // Headquarters
            GetBuildingsById(0).ForEach(obj => totalStorage += (obj.GetLevelInfo() as HeadquartersLevel).goldCapacity);

            // Gold Vault
            GetBuildingsById(1).ForEach(obj => totalStorage += (obj.GetLevelInfo() as GoldVaultLevel).capacity);

            return totalStorage;
        }

        public int GetInventoryCapacity()
        {
            // Without a headquarters the capacity is 999. Otherwise it is the headquarters item
            // capacity plus the capacity of each built storehouse (id 5).
            VillageBuildingDef hqDef = GetHeadquarters();
            if (hqDef != null)
            {
                int totalStorage = (hqDef.GetLevelInfo() as HeadquartersLevel).itemCapacity;

                // Storehouse
                GetBuildingsById(5).ForEach(obj => totalStorage += (obj.GetLevelInfo() as StorehouseLevel).capacity);

                return totalStorage;
            }
            return 999;
        }

        public void RunBuildingUpdates()
        {
            // Each building checks its own end time. This is what completes timed actions.
            buildings.ForEach(building => building.Update());
        }

        public void IncSyncId()
        {
            ++localSyncId;
        }

        public void ResetSync()
        {
            localSyncId = 0;
        }

        /// <summary>
        /// Ids without a case, the headquarters among them, get the base VillageBuildingDef.
        /// </summary>
        public static VillageBuildingDef CreateDefinition(int id){
            switch(id){
                case VillageBuildingIDs.GOLD_VAULT: return new GoldVaultDef();
                case VillageBuildingIDs.BARRACKS: return new BarracksDef();
                case VillageBuildingIDs.TRAINING_CAMP: return new TrainingCampDef();
                case VillageBuildingIDs.ARMOURY: return new ArmouryDef();
                case VillageBuildingIDs.MAGE_TOWER: return new MageTowerDef();
                case VillageBuildingIDs.ARCHITECT: return new ArchitectDef();
                case VillageBuildingIDs.APOTHECARY: return new ApothecaryDef();
                case VillageBuildingIDs.ALLIANCE_TOWER: return new AllianceTowerDef();
                default:
                    return new VillageBuildingDef();
            }
        }
        /// <summary>
        /// Keys are the "__type" tags written by each def's CreateJSON. A tag with no entry here
        /// cannot be matched to a constructor.
        /// </summary>
        private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>{
            {"Freezer\\data\\village\\VillageBuildingDef", () => new VillageBuildingDef() },
            {"Freezer\\data\\village\\GoldVaultDef", () => new GoldVaultDef() },
            {"Freezer\\data\\village\\BarracksDef", () => new BarracksDef() },
            {"Freezer\\data\\village\\TrainingCampDef", () => new TrainingCampDef() },
            {"Freezer\\data\\village\\ArmouryDef", () => new ArmouryDef() },
            {"Freezer\\data\\village\\MageTowerDef", () => new MageTowerDef() },
            {"Freezer\\data\\village\\ArchitectDef", () => new ArchitectDef() },
            {"Freezer\\data\\village\\ApothecaryDef", () => new ApothecaryDef() },
            {"Freezer\\data\\village\\AllianceTowerDef", () => new AllianceTowerDef() },
        };
    }
}
