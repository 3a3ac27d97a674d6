/*
 * Subcommand types that record user actions as small JSON objects. Each one reads its fields in
 * PopulateFromJSON and writes them in CreateJSON under the same short keys, after the base date,
 * log and user keys, plus a fixed __type tag that is never read back. Commands that change state
 * override Process to apply themselves to a FreezerUserData3 and report success; the rest keep the
 * base Process, which returns false. Keys in the two methods must stay paired, or a round trip
 * loses the field.
 */
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
	/// <summary>
	/// Records a market purchase: the item id, the quantity and the costs paid.
	/// </summary>
	public class PurchaseMarketItemCommand : SubCommand
	{
		public int itemId = 0;
		public int quantity = 0;
		public List<Cost> costs = new List<Cost> ();

        public PurchaseMarketItemCommand()
        {
            
        }

        public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get ("i", ref this.itemId);
			json.Get ("q", ref this.quantity);
			// Emptying the list first keeps costs from an earlier populate out of the result.
			this.costs.Clear ();
			json.Get<Cost> ("c", ref this.costs);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // The __type value is written on every encode but never read, so the caller chooses
            // which class decodes a JSON object.
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\inventory\\PurchaseMarketItemCommand");
            this.baseJson.Put("i", this.itemId);
            this.baseJson.Put("q", this.quantity);
            this.baseJson.Put<Cost>("c", this.costs);
        }
    }

	/// <summary>
	/// Records the sale of an item quantity for a gold amount; it has no Process override, so it
	/// does not change user data.
	/// </summary>
	public class SellItemCommand : SubCommand
	{
		public int itemId;
		public int quantity;
		public int gold;
        
        public SellItemCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("i", ref this.itemId);
            json.Get("q", ref this.quantity);
            json.Get("g", ref this.gold);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\inventory\\SellItemCommand");
            this.baseJson.Put("i", this.itemId);
            this.baseJson.Put("q", this.quantity);
            this.baseJson.Put("g", this.gold);
        }
    }

	/// <summary>
	/// Carries only the mission id; Process hands the command to the missions data.
	/// </summary>
	public class ActivateMissionCommand : SubCommand
	{
		public int missionId;
		public ActivateMissionCommand ()
		{
        }

        public override void PopulateFromJSON(JSONWrapper json) 
		{
			base.PopulateFromJSON (json);
			json.Get ("id", ref missionId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\missions\\ActivateMissionCommand");
            this.baseJson.Put("id", this.missionId);
        }

        /// <summary>
        /// Declared virtual rather than override, so calls through a SubCommand reference reach the
        /// base method directly; both paths produce the same text.
        /// </summary>
        public virtual string ConvertToJSON()
		{
			return base.ConvertToJSON();
        }

        /// <summary>
        /// The result is exactly what ProcessActivateMission returns.
        /// </summary>
        public override bool Process(FreezerUserData3 userData3) 
		{
			return userData3.missions.ProcessActivateMission (this);
        }
    }
	
	/// <summary>
	/// Carries the mission id together with its reward resources and reward items.
	/// </summary>
	public class CompleteMissionCommand : SubCommand
	{
		public int missionId;
		public ResourceCollectionDef rewardResources = new ResourceCollectionDef();
		public List<ItemDef> rewardItems = new List<ItemDef>();

        public CompleteMissionCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json) 
		{
			base.PopulateFromJSON(json);
			json.Get("id", ref this.missionId);

            json.Get<ResourceCollectionDef>("rR", ref this.rewardResources);
			json.Get<ItemDef>("rI", ref this.rewardItems);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
			this.baseJson.Put("__type", "Freezer\\data\\subcommands\\missions\\CompleteMissionCommand");
			this.baseJson.Put("id", this.missionId);

            this.baseJson.Put("rR", this.rewardResources);
			this.baseJson.Put<ItemDef>("rI", this.rewardItems);
        } 
		
		/// <summary>
		/// Processing is delegated to the missions data, which decides success.
		/// </summary>
		public override bool Process(FreezerUserData3 userData3) 
		{
			return userData3.missions.ProcessCompleteMission(this);
		}
    }

	/// <summary>
	/// Sends an updated mission definition; it has no Process override, so processing it returns
	/// false.
	/// </summary>
	public class UpdateMissionCommand : SubCommand
	{
		/// <summary>
		/// The whole mission definition travels under the single key m.
		/// </summary>
		public MissionDef missionDef;
        
        public UpdateMissionCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get ("m", ref this.missionDef);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\missions\\UpdateMissionCommand");
            this.baseJson.Put("m", this.missionDef);
        }

        public virtual string ConvertToJSON()
		{
			return base.ConvertToJSON();
        }
    }

    public class CollectCrystalCommand : SubCommand
    {
        public int amount;

        public CollectCrystalCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("a", ref this.amount);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // The crystal and gold commands share key a for the amount and differ only in their
            // type tag.
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\resources\\CollectCrystalCommand");
            this.baseJson.Put("a", this.amount);
        }

        /// <summary>
        /// Adds the crystal amount without any capacity check and always reports success.
        /// </summary>
        public override bool Process(FreezerUserData3 userData) 
		{
			userData.resources.crystal.AddAmount(this.amount);
            return true;
        }
    }

    public class CollectGoldCommand : SubCommand
    {
        public int amount;

        public CollectGoldCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("a", ref this.amount);
        }

		protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\resources\\CollectGoldCommand");
            this.baseJson.Put("a", this.amount);
        }

        /// <summary>
        /// The amount is clamped to the gold capacity left, and the clamped value is stored back in
        /// the command: with 30 capacity left, 50 becomes 30 and 30 is added. Capacity is read from
        /// the logged-in client's user data, while the gold is added to the user data passed in.
        /// </summary>
        public override bool Process(FreezerUserData3 userData)
        {
			if (this.amount > ClientManager.client.userData.resources.gold.GetCapacityLeft ())
            {
				this.amount = ClientManager.client.userData.resources.gold.GetCapacityLeft ();
            }

            // A zero or negative amount, including one clamped to zero, adds nothing and reports
            // false.
            if (this.amount > 0)
            {
                userData.resources.gold.AddAmount(this.amount);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Records earned XP as a single amount under key a.
    /// </summary>
    public class EarnXPCommand : SubCommand
    {
        public int amount;

        public EarnXPCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("a", ref this.amount);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\resources\\EarnXPCommand");
            this.baseJson.Put("a", this.amount);
        }

        /// <summary>
        /// XP goes through FinaliseAddXP, and success is always reported.
        /// </summary>
        public override bool Process(FreezerUserData3 userData)
        {
            userData.resources.FinaliseAddXP(this.amount);
            return true;
        }
    }

    public class SpendCrystalCommand : SubCommand
    {
        public int amount;

        public SpendCrystalCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("a", ref this.amount);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\resources\\SpendCrystalCommand");
            this.baseJson.Put("a", this.amount);
        }

        /// <summary>
        /// Spends the crystal amount with no affordability check, unlike SpendGoldCommand, and
        /// always returns true.
        /// </summary>
        public override bool Process(FreezerUserData3 userData)
        {
            userData.resources.crystal.SpendAmount(this.amount);
            return true;
        }
    }

    public class SpendGoldCommand : SubCommand
    {
        public int amount;

        public SpendGoldCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("a", ref this.amount);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\resources\\SpendGoldCommand");
            this.baseJson.Put("a", this.amount);
        }

        /// <summary>
        /// Gold is spent only when CanSpend allows it; otherwise nothing changes and false is
        /// returned.
        /// </summary>
        public override bool Process(FreezerUserData3 userData)
        {
			if (userData.resources.gold.CanSpend (this.amount))
            {
				userData.resources.gold.SpendAmount(this.amount);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Records only the crafted item id; this command has no Process override.
    /// </summary>
    public class VillageArmouryCompleteCraftCommand : SubCommand
    {
        public int itemId;

        public VillageArmouryCompleteCraftCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("id", ref this.itemId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\village\\VillageArmouryCompleteCraftCommand");
            this.baseJson.Put("id", this.itemId);
        }
    }

    /// <summary>
    /// Mirror of the complete-craft command for the start of a craft, encoded under its own type
    /// tag.
    /// </summary>
    public class VillageArmouryStartCraftCommand : SubCommand
    {
        public int itemId;

        public VillageArmouryStartCraftCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("id", ref this.itemId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\village\\VillageArmouryStartCraftCommand");
            this.baseJson.Put("id", this.itemId);
        }
    }

	/// <summary>
	/// Records a new building by id under key b, along with the costs paid.
	/// </summary>
	public class VillageBuildBuildingCommand : SubCommand
	{
		public int buildingId;
		public List<Cost> costs = new List<Cost> ();

        public VillageBuildBuildingCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("b", ref this.buildingId);
			// Cleared before reading for the same reason as the purchase command's costs.
			this.costs.Clear ();
			json.Get<Cost> ("c", ref this.costs);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\village\\VillageBuildBuildingCommand");
            this.baseJson.Put("b", this.buildingId);
			this.baseJson.Put<Cost> ("c", this.costs);
        }
    }

    /// <summary>
    /// Records only the id of the building being cancelled.
    /// </summary>
    public class VillageCancelCommand : SubCommand
    {
        public int buildingId;

        public VillageCancelCommand()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("b", ref this.buildingId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("__type", "Freezer\\data\\subcommands\\village\\VillageCancelCommand");
            this.baseJson.Put("b", this.buildingId);
        }
    }

	/// <summary>
	/// Same layout as the build command, with its own type tag for an upgrade.
	/// </summary>
	public class VillageUpgradeBuildingCommand : SubCommand
	{
		public int buildingId;
		public List<Cost> costs = new List<Cost> ();
		
		public VillageUpgradeBuildingCommand ()
		{
		}
	
		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get ("b", ref buildingId);
			this.costs.Clear ();
			json.Get<Cost> ("c", ref this.costs);
		}
		
		protected override void CreateJSON()
		{
			base.CreateJSON();
			this.baseJson.Put("__type", "Freezer\\data\\subcommands\\village\\VillageUpgradeBuildingCommand");
			this.baseJson.Put("b", this.buildingId);
			this.baseJson.Put<Cost> ("c", this.costs);
		}
	}
}
