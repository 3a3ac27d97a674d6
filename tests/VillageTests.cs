using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// The village, headquarters, storehouse and gold vault, plants and menagerie: a guest's
// village, all on the client (a guest buys gold for no crystal, and a guest's gold tops out at 100);
// then a registered player's, who logs in to the server stand-in that keeps the village, inventory
// and resources the client syncs.
public class VillageTests {
	// From the start into the village: the first dialogue, its forest, the village icon and its edit button.
	static readonly string[] Enter = { "tap button1", "tap regionA/inputElement", "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3" };
	// A headquarters built (its 5 s run out), then back on the Map with the village icon open.
	static readonly string[] Headquarters = Enter.Concat(new[] {
		"tap button1", "tap addButton", "tap buildingsButton", "tap placeButton", "show", "tap buyButton", "wait 2",
		"tap button1", "wait 5", "tap closeButton", "wait 3", "tap button1", "tap myVillageMapIcon/inputElement" }).ToArray();
	// The headquarters upgraded to level 2 from the Map's building list, then back in the village.
	static readonly string[] Level2 = Headquarters.Concat(new[] {
		"tap buildingsButton", "tap inputElement#1", "tap upgradeButton", "tap confirmUpgradeButton/inputElement", "tap buyButton", "wait 1",
		"tap finishButton", "tap closeButton", "wait 1", "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3" }).ToArray();
	// With the armoury the tutorial asks for (the k-th building offered), back to the Map's building list.
	static string[] ToList(int armoury = 6) {
		return new[] { "tap addButton", "tap buildingsButton", "tap placeButton#" + armoury, "tap buyButton", "wait 2", "tap closeButton", "wait 3",
			"tap button1", "tap myVillageMapIcon/inputElement", "tap buildingsButton" };
	}

	/// <summary>
	/// Splits the output into the screens the "show" steps printed, each cut at the next echoed
	/// command; text before the first show is dropped. For "a\n&gt; show\nX\n&gt; tap b\n&gt;
	/// show\nY" it gives ["X", "Y"].
	/// </summary>
	static List<string> Shows(string output) {
		return output.Split("\n> show\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToList();
	}

	/// <summary>
	/// All the step lists run as one guest session with no server behind it.
	/// </summary>
	static List<string> Run(params string[][] steps) {
		using (var run = new GameRun()) {
			string output = run.Finish(steps.SelectMany(s => s).ToArray());
			// Any "nothing named" in the output fails the test, so every step must have found what
			// it names.
			Assert.DoesNotContain("nothing named", output);
			return Shows(output);
		}
	}

	[Fact]
	public void BuildListUpgradeCancelAndFinishTheHeadquarters() {
		var shows = Run(Headquarters, new[] { "tap buildingsButton", "show", "tap inputElement#1", "tap upgradeButton", "tap confirmUpgradeButton/inputElement",
			"tap buyButton", "wait 1", "show", "tap cancelButton", "show", "tap button1", "wait 1", "show",
			"tap upgradeButton", "tap confirmUpgradeButton/inputElement", "show", "tap finishButton", "wait 1", "show" });
		// Headquarters has a show of its own before its buy, so shows[0] is that build offer and
		// this test's own shows start at 1.
		Assert.Contains("You can use Skylithium Crystal to build a Headquarters", shows[0]);
		// The build's timer ran out on the interval: the list has it at level 1.
		Assert.Contains("titleLabel: HEADQUARTERS\n  itemContainer/itemPrefab(Clone)/descriptionLabel: Level 1", shows[1]);
		// A guest's Map offers no alliances.
		Assert.DoesNotContain("Map/guildButton", shows[1]);
		Assert.Contains("UPGRADING TO LEVEL 2", shows[2]);
		// cancelButton only asks; the button1 after it confirms the cancel.
		Assert.Contains("titleLabel: CANCEL?", shows[3]);
		Assert.DoesNotContain("UPGRADING", shows[4]);
		// The cancel gave the 50 gold back: the second upgrade needs no more gold.
		Assert.Contains("UPGRADING TO LEVEL 2", shows[5]);
		Assert.DoesNotContain("NotEnoughGoldMenu", shows[5]);
		Assert.Contains("levelLabel: Level 2", shows[6]);
		// The finish button ended the upgrade after a wait of only 1, and level 2 brings the
		// capacity to 1000.
		Assert.Contains("GOLD CAPACITY: 1000", shows[6]);
	}

	// The way a new player comes: the intro mine won (as BattleTests shows), its gold collected, the
	// dialogues' arrow on the Map's village button, and the headquarters built with that gold.
	[Fact]
	public void ANewPlayerTakesTheMinesGoldToTheVillage() {
		var shows = Run(new[] { "wait 3", "tap button1", "tap regionA/inputElement", "wait 2", "tap IntroMineMapIcon(Clone)/inputElement", "wait 1",
			"tap attackButton", "wait 6", "tap tapButton", "wait 8", "tap GoldMine/guardLocation", "wait 25", "tap GoldMine", "wait 50", "tap button1", "wait 20",
			"tap button1", "wait 60", "tap myDefenceIconPrefab(Clone)/inputElement", "tap collectButton", "wait 3", "tap button1", "wait 1", "show",
			"tap button1", "tap myVillageButton", "tap button1", "wait 4", "show", "tap button1", "tap addButton", "tap buildingsButton", "tap placeButton", "wait 1", "show" });
		Assert.Contains("bodyLabel: Your gold needs a home. Go to your village and build a Headquarters.", shows[0]);
		Assert.Contains("scene: Village", shows[1]);
		Assert.Contains("Tap + to build your Headquarters.", shows[1]);
		Assert.Contains("bodyLabel: Well done! Now build more buildings.", shows[2]);
	}

	[Fact]
	public void AnUpgradeWaitsForItsRequirement() {
		var shows = Run(Level2, ToList(), new[] { "tap inputElement#1", "tap upgradeButton", "show", "tap confirmUpgradeButton/inputElement", "show" });
		// Level2 holds Headquarters, so shows[0] is again its build offer and the upgrade panel is
		// shows[1].
		Assert.Contains("requirementStatus1/contentLabel1: REQUIRES\n  infoPanelHolder/infoPanelPrefab(Clone)/upgradePanel/requirementStatus1/contentLabel2: L2 HERO", shows[1]);
		Assert.Contains("titleLabel: NOT YET!\n  bodyLabel: You need a Level 2 Hero to upgrade your Headquarters", shows[2]);
	}

	[Fact]
	public void TheHeadquartersShowsEquipmentAndItems() {
		var shows = Run(Level2, ToList(), new[] { "tap inputElement#1", "tap equipTab/inputElement", "wait 1", "show", "tap itemsTab/inputElement", "wait 2", "show" });
		Assert.Contains("equipPanel/itemContainer/itemPrefab(Clone)/titleLabel: RUSTY SWORD", shows[1]);
		Assert.Contains("inventoryPanel/storageLabel: TOTAL STORAGE: 2/30 ITEMS", shows[2]);
		Assert.Contains("inventoryPanel/itemContainer/itemPrefab(Clone)/inputElement", shows[2]);
	}

	[Fact]
	public void StorehouseAndGoldVaultShowTheirCapacitiesAndTheGoldStoreFills() {
		var shows = Run(Level2, new[] { "tap addButton", "tap buildingsButton", "tap placeButton#1", "tap buyButton", "wait 2", "tap button1", "wait 11",
			"tap addButton", "tap buildingsButton", "tap placeButton#4", "tap buyButton", "wait 11" }, ToList(4), new[] {
			"tap inputElement#2", "wait 1", "show", "tap closeButton", "wait 1", "tap myVillageMapIcon/inputElement", "tap buildingsButton",
			"tap inputElement#3", "tap inventoryTab/inputElement", "wait 2", "show", "tap infoTab/inputElement", "show", "tap closeButton", "wait 1",
			"tap goldButton", "show", "tap buyButton", "wait 1", "tap goldButton", "show" });
		Assert.Contains("goldVaultInfoPanel/goldCapacityLabel: GOLD CAPACITY: 500", shows[1]);
		// The storehouse's 10 slots add to the headquarters' 30.
		Assert.Contains("inventoryPanel/storageLabel: TOTAL STORAGE: 2/40 ITEMS", shows[2]);
		Assert.Contains("storehouseInfoPanel/itemCapacityLabel: ITEM CAPACITY: 10", shows[3]);
		Assert.Contains("titleLabel: FILL GOLD STORES", shows[4]);
		Assert.Contains("goldAmount/mainLabel: 100", shows[4]);
		// Filled: no capacity is left.
		Assert.Contains("goldAmount/mainLabel: 0", shows[5]);
	}

	[Fact]
	public void APlantIsPlacedKeepsTheBuilderAndGrowsReadyToHarvest() {
		var shows = Run(Level2, new[] { "tap addButton", "tap plantsButton", "show", "tap placeButton#1", "show", "tap buyButton", "wait 2", "tap button1",
			"tap addButton", "tap buildingsButton", "tap placeButton#6", "show", "tap finishButton", "tap buyButton", "wait 2", "tap closeButton", "wait 3",
			"tap button1", "tap myVillageMapIcon/inputElement", "tap buildingsButton", "show" });
		// shows[1] is the plant list, taken before anything is placed.
		Assert.Contains("nameLabel: GLOWBERRY BUSH", shows[1]);
		Assert.Contains("You can use Skylithium Crystal to build a Glowberry Bush", shows[2]);
		// The growing plant keeps the one builder: the armoury waits, or the plant is finished now.
		Assert.Contains("titleLabel: OH NO!\n  descriptionLabel: Your builder is busy building your Glowberry Bush", shows[3]);
		Assert.Contains("plantItemPrefab(Clone)/titleLabel: GLOWBERRY BUSH\n  itemContainer/plantItemPrefab(Clone)/timeLabel: Ready to harvest!", shows[4]);
		Assert.Contains("plantItemPrefab(Clone)/harvestButton", shows[4]);
		Assert.Contains("titleLabel: ARMOURY", shows[4]);
	}

	// A registered player with a headquarters at the given level and one mission done (so the Map
	// asks for no quest), and what the test adds; the client logs in, then runs the steps.
	static string LoggedIn(User user, int hqLevel, string moreBuildings, params string[] steps) {
		int port = GameServer.FreePort();
		user.username = "vera";
		user.password = "secret";
		// The headquarters is always the first building, with id 0. moreBuildings goes inside the
		// same array, so it must start with a comma; "" leaves the headquarters alone.
		user.parts["vi"] = JObject.Parse(@"{""sId"":1,""b"":[" + Building("VillageBuildingDef", 0, hqLevel) + moreBuildings + "]}");
		user.parts["mi"] = JObject.Parse(@"{""sId"":1,""mC"":[2],""aM"":[]}");
		using (var server = new GameServer(port).Start())
		using (var run = new GameRun(server: "http://127.0.0.1:" + port)) {
			// Stored under the same name and password that LogIn sends below.
			server.users["vera"] = user;
			string output = run.LogIn("vera", "secret").Finish(steps);
			// Only output from the last "> wait 0" on is kept, so the steps passed in must not
			// hold a "wait 0" or the steps before it are lost.
			output = output.Substring(output.LastIndexOf("> wait 0"));
			Assert.DoesNotContain("nothing named", output);
			// The server stops as these using blocks end; callers then read the user, which holds
			// whatever the server stored in it.
			return output;
		}
	}

	static string Building(string type, int id, int level) {
		// Building("ArmouryDef", 6, 1) gives
		// {"__type":"Freezer\\data\\village\\ArmouryDef","l":1,"id":6,"status":{"type":"Idle"},"lNL":1};
		// the doubled backslashes parse to single ones. Every building made here is idle, with
		// "lNL" equal to its level.
		return @"{""__type"":""Freezer\\data\\village\\" + type + @""",""l"":" + level + @",""id"":" + id + @",""status"":{""type"":""Idle""},""lNL"":" + level + "}";
	}

	[Fact]
	public void APlayerFinishesAnUpgradeWithCrystalsAndSeesItOnTheMap() {
		var user = new User { gold = 100, crystal = 5 };
		// The closing "wait 35" keeps the session up while the client syncs what it spent, before
		// the server stops.
		var shows = Shows(LoggedIn(user, 0, "", "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3", "tap button1",
			"tap headquarters/inputElement", "tap upgradeButton", "tap confirmUpgradeButton/inputElement", "wait 1", "show", "tap finishButton", "wait 1", "show",
			"tap closeButton", "wait 2", "tap button1", "tap addButton", "tap buildingsButton", "tap placeButton#6", "wait 2", "tap closeButton", "wait 3", "show", "wait 35"));
		// The finish is priced at 1 crystal, the one taken from the 5 further down.
		Assert.Contains("statusInfoPrefab(Clone)/costLabel: 1", shows[0]);
		Assert.Contains("levelLabel: Level 2", shows[1]);
		// Back on the Map, the headquarters' upgraded screen names what its new level unlocks.
		Assert.Contains("window VillageHeadquartersUpgradedMenu\n  iconHolder/buildingIconPrefab(Clone)/titleLabel: MENAGERIE", shows[2]);
		// The server took the spent gold (50 + 30 for the armoury) and crystal from the synced sub-commands.
		Assert.Equal(20, user.gold);
		Assert.Equal(4, user.crystal);
		// The stored "l" runs one below the shown level: the headquarters started at 0, and Level
		// 2 is stored as 1.
		Assert.Equal(1, (int)user.parts["vi"]["b"][0]["l"]);
	}

	// The headquarters dragged to another hex and turned in the editor goes to the server, so the next login finds it there.
	[Fact]
	public void AMovedAndTurnedBuildingIsKept() {
		var user = new User();
		var shows = Shows(LoggedIn(user, 1, "", "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3", "tap headquarters",
			"tap headquarters 2,-1,-1", "tap itemRotateRightButton/inputElement", "wait 1", "show", "tap closeButton", "wait 35"));
		// Hex positions are cube coordinates that sum to zero; one turn right adds 60.
		Assert.Contains("headquarters at hex 2,-1,-1 turned 60", shows[0]);
		var hq = user.parts["vi"]["b"][0];
		Assert.Equal(new[] { 2, -1, -1, 60 }, new[] { (int)hq["p"]["x"], (int)hq["p"]["y"], (int)hq["p"]["z"], (int)hq["r"] });
	}

	// A building other than the headquarters (the armoury) can be picked, moved and turned in the editor too.
	[Fact]
	public void AnotherBuildingIsMovedAndTurnedToo() {
		var user = new User();
		var shows = Shows(LoggedIn(user, 1, "," + Building("ArmouryDef", 6, 1), "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3", "tap headquarters",
			"tap headquarters 1,-1,0", "wait 1", "tap armoury", "tap armoury 2,-2,0", "tap itemRotateRightButton/inputElement", "wait 1", "show", "tap closeButton", "wait 35"));
		Assert.Contains("armoury at hex 2,-2,0 turned 60", shows[0]);
		// b[1] is the armoury, because LoggedIn puts the extra buildings after the headquarters.
		var armoury = user.parts["vi"]["b"][1];
		Assert.Equal(new[] { 2, -2, 0, 60 }, new[] { (int)armoury["p"]["x"], (int)armoury["p"]["y"], (int)armoury["p"]["z"], (int)armoury["r"] });
	}

	[Fact]
	public void BuildingWithTooLittleGoldAsksForGold() {
		var user = new User { gold = 10 };
		var shows = Shows(LoggedIn(user, 1, "", "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3",
			"tap addButton", "tap buildingsButton", "tap placeButton#6", "wait 1", "show"));
		Assert.Contains("window NotEnoughGoldMenu", shows[0]);
		// Nothing was bought, so the gold the server keeps is still 10.
		Assert.Equal(10, user.gold);
	}

	[Fact]
	public void APlayerEquipsAWeaponAtTheHeadquarters() {
		var user = new User();
		user.parts["in"] = JObject.Parse(@"{""sId"":1,""i"":[{""in"":0,""it"":401,""a"":1},{""in"":1,""it"":402,""a"":1},{""in"":2,""it"":300,""a"":1}]}");
		// helmetId and weaponId match the inventory's slot numbers ("in"), not its item types: the
		// hero starts with slot 0 and ends with slot 1.
		user.parts["pr"] = JObject.Parse(@"{""sId"":1,""h"":{""helmetId"":2,""torsoId"":-1,""armsId"":-1,""handsId"":-1,""legsId"":-1,""weaponId"":0}}");
		var shows = Shows(LoggedIn(user, 1, "", "tap myVillageMapIcon/inputElement", "tap buildingsButton", "tap inputElement#1", "tap equipTab/inputElement",
			"wait 1", "show", "tap equipButton/inputElement", "wait 1", "show", "wait 35"));
		// The rusty sword is in hand: only the iron sword has an equip button, then only the rusty one.
		Assert.Contains("titleLabel: RUSTY SWORD", shows[0]);
		Assert.Contains("titleLabel: IRON SWORD", shows[0]);
		Assert.Contains("equipButton/inputElement", shows[0]);
		Assert.Contains("equipButton/inputElement", shows[1]);
		// The hero's new weapon went to the server with the profile.
		Assert.Equal(1, (int)user.parts["pr"]["h"]["weaponId"]);
	}

	[Fact]
	public void APlayerHarvestsAGrownPlant() {
		var user = new User();
		var output = LoggedIn(user, 1, "," + Building("VillageBuildingDef", 20, 0), "tap myVillageMapIcon/inputElement", "tap buildingsButton", "show",
			"tap harvestButton", "wait 3", "tap closeButton", "wait 1", "tap myVillageMapIcon/inputElement", "tap buildingsButton", "show");
		var shows = Shows(output);
		Assert.Contains("plantItemPrefab(Clone)/timeLabel: Ready to harvest!", shows[0]);
		// The server gave the yield (2 glowberry seeds) and set the plant growing again for its harvest time.
		Assert.Contains(" sec left", shows[1]);
		// First throws when no entry has item type 605, so a missing yield fails here, before the
		// count is checked.
		var seeds = user.parts["in"]["i"].First(i => (int)i["it"] == 605);
		Assert.Equal(2, (int)seeds["a"]);
	}

	[Fact]
	public void APlayerPagesThroughThePetsOfTheMenagerie() {
		var user = new User();
		user.parts["me"] = JObject.Parse(@"{""pets"":[{""slotId"":0,""type"":""Dragon"",""level"":0},{""slotId"":1,""type"":""Warthog"",""level"":0}]}");
		var shows = Shows(LoggedIn(user, 1, "," + Building("VillageBuildingDef", 8, 0), "tap myVillageMapIcon/inputElement", "tap buildingsButton",
			"tap inputElement#2", "wait 1", "show", "tap nextButton", "show", "tap nextButton", "show"));
		Assert.Contains("window MenagerieMenu\n  titleLabel: DRAGON", shows[0]);
		Assert.Contains("titleLabel: WARTHOG", shows[1]);
		// With two pets, the second next goes round to the first again.
		Assert.Contains("titleLabel: DRAGON", shows[2]);
	}

	// With no pet the previous button stays on the empty page.
	[Fact]
	public void AMenagerieWithoutPetsPagesBack() {
		var user = new User();
		user.parts["me"] = JObject.Parse(@"{""pets"":[]}");
		var shows = Shows(LoggedIn(user, 1, "," + Building("VillageBuildingDef", 8, 0), "tap myVillageMapIcon/inputElement", "tap buildingsButton",
			"tap inputElement#2", "wait 1", "tap prevButton", "show"));
		// Only that the menu is still open is checked.
		Assert.Contains("window MenagerieMenu", shows[0]);
	}

	// The special button of a building that has no window of its own (the barracks) leaves the editor's buttons on.
	[Fact]
	public void TheSpecialButtonOfABuildingWithoutAWindowKeepsTheEditor() {
		var shows = Shows(LoggedIn(new User(), 1, "," + Building("BarracksDef", 2, 1), "tap myVillageMapIcon/inputElement", "tap editButton", "wait 3",
			"tap headquarters", "tap headquarters 1,-1,0", "wait 1", "tap barracks", "tap buildingSpecialButton/inputElement", "wait 1", "show"));
		Assert.Contains("villageEditorUI/addButton", shows[0]);
	}

	[Fact]
	public void APlayerFillsTheGoldStoreWithCrystals() {
		var user = new User { gold = 100, crystal = 60 };
		var shows = Shows(LoggedIn(user, 1, "", "tap goldButton", "show", "tap buyButton", "wait 35"));
		// 900 gold to the headquarters' 1000: 100 at 10 a crystal, 800 at 20.
		Assert.Contains("buyAmountLabel: 50\n  goldAmount/mainLabel: 900", shows[0]);
		Assert.Equal(1000, user.gold);
		// 60 less the 50 crystals the buy cost.
		Assert.Equal(10, user.crystal);
	}
}
