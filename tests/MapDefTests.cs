using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// Defences, the world map with its locations and mines, and expeditions.
public class MapDefTests {
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		return new GameServer(port).Start();
	}

	// A returning player past the first quests who owns mine "a" (one Log Wall, its gold full) and a
	// village: Headquarters, Barracks, a Camp with a Soldier, an Architect; two Health Potions.
	static User Player(GameServer server, string name) {
		var user = new User { username = name, password = "secret", dateAdded = DateTime.UtcNow, lastUpdate = DateTime.UtcNow };
		GameServer.TakeFullData(user, JObject.Parse(@"{
			""village"":{""sId"":1,""b"":[{""__type"":""Freezer\\data\\village\\VillageBuildingDef"",""id"":0,""l"":0,""lNL"":0},
				{""__type"":""Freezer\\data\\village\\BarracksDef"",""id"":2,""l"":0,""lNL"":0},
				{""__type"":""Freezer\\data\\village\\TrainingCampDef"",""id"":3,""l"":0,""lNL"":0,""heldIndTroops"":[{""uT"":""Soldier"",""id"":1,""n"":""Sol"",""l"":0,""lNL"":0}]},
				{""__type"":""Freezer\\data\\village\\ArchitectDef"",""id"":4,""l"":0,""lNL"":0}]},
			""profile"":{""sId"":1,""lRN"":99}, ""stats"":{""sId"":1,""aR"":{""t"":2}},
			""missions"":{""sId"":1,""mC"":[2,3],""aM"":[],""aE"":[],""eC"":0},
			""inventory"":{""sId"":1,""i"":[{""in"":5,""it"":650,""a"":2,""d"":0,""e"":[]}]},
			""resources"":{""g"":100,""c"":5,""xp"":0},
			""defences"":{""d"":{""a"":{""sId"":1,""r"":""a"",""l"":0,""_s"":""Active"",""_lC"":{""sec"":0,""usec"":0},""d"":{""p"":[{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""LogWall"",""l"":0}],""s"":[{""_id"":""Start"",""s"":1},{""_id"":""A"",""s"":2},{""_id"":""End_RA"",""s"":3}]}}}}}"));
		server.users[name] = user;
		return user;
	}

	static GameRun LogIn(GameServer server, string name) {
		return new GameRun(server: "http://127.0.0.1:" + server.port).LogIn(name, "secret");
	}

	// What the last such command printed, up to the next command.
	static string Last(string output, string command) {
		string from = output.Substring(output.LastIndexOf("> " + command));
		int end = from.IndexOf("\n> ");
		return end < 0 ? from : from.Substring(0, end);
	}

	// A locked region says what unlocks it; region a shows its locations and the mine, whose
	// gold goes into the village and which levels up through the interval; the server keeps the mine.
	[Fact]
	public void TheMapShowsRegionsAndLocationsAndTheMineCollectsAndLevelsUp() {
		using (var server = NewServer()) {
			var user = Player(server, "miner");
			using (var run = LogIn(server, "miner")) {
				string output = run.Finish("tap regionB/inputElement", "show locked", "tap button1",
					"tap regionA/inputElement", "wait 2", "tap button1", "tap locationIconPrefab(Clone)/inputElement", "show location", "tap closeButton",
					"tap myDefenceIconPrefab(Clone)/inputElement", "tap collectButton", "tap myDefenceIconPrefab(Clone)/inputElement", "tap levelButton", "show info",
					"tap upgradeButton", "tap closeButton", "wait 25", "show levelup", "tap closeButton", "wait 31");
				Assert.Contains("titleLabel: THREKHELD", Last(output, "show locked"));
				Assert.Contains("Unlocks at Headquarters L2", Last(output, "show locked"));
				Assert.Contains("window LocationInfoMenu\n  titleLabel: BANDIT CAMP", Last(output, "show location"));
				Assert.Contains("titleLabel: MERILAS MINE\n  levelLabel: 1", Last(output, "show info"));
				Assert.Contains("subLabel: Your Merilas Gold mine is now Level 2!", Last(output, "show levelup"));
				Assert.DoesNotContain("! Exception", output);
			}
			// 100 Gold collected from the full mine, 20 spent on the upgrade; the mine came back as o_uD3_de.
			Assert.Equal(180, user.gold);
			Assert.Equal(1, (int)user.defences["a"]["l"]);
		}
	}

	// Sync: a mine the server holds newer (another device levelled it up) comes back as i_uD3_d and
	// replaces the client's; the client's next change goes out as o_uD3_de on top of it. Its two walls
	// differ in level, so its info shows no level for them.
	[Fact]
	public void AMineNewerOnTheServerComesBackAndTheNextChangeGoesOnTop() {
		using (var server = NewServer()) {
			var user = Player(server, "twin");
			((JArray)user.defences["a"]["d"]["p"]).Add(JObject.Parse(@"{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""LogWall"",""l"":1}"));
			using (var run = LogIn(server, "twin")) {
				run.Do("show logged-in").WaitFor("> show logged-in");
				var mine = user.defences["a"];
				mine["l"] = 2;
				mine["sId"] = (int)mine["sId"] + 1;
				string output = run.Finish("wait 31", "tap regionA/inputElement", "wait 2", "tap button1",
					"tap myDefenceIconPrefab(Clone)/inputElement", "tap collectButton", "tap myDefenceIconPrefab(Clone)/inputElement", "tap levelButton", "show info", "wait 31");
				Assert.Contains("titleLabel: MERILAS MINE\n  levelLabel: 3", Last(output, "show info"));
				Assert.Contains("placeableSlots/Container/itemPrefab(Clone)/amountLabel: 2", Last(output, "show info"));
				Assert.DoesNotContain("placeableSlots/Container/itemPrefab(Clone)/levelLabel", Last(output, "show info"));
				Assert.DoesNotContain("! Exception", output);
			}
			// The collect changed the level 3 mine (sync id 3) and brought its 400 Gold.
			Assert.Equal(2, (int)user.defences["a"]["l"]);
			Assert.Equal(3, (int)user.defences["a"]["sId"]);
			Assert.Equal(500, user.gold);
		}
	}

	// The looted rule: looted is what the server's mine stats say (mS.a.iL); repairing asks the server
	// (game.repairMine), whose stats answer clears it, and the mine goes back to collecting.
	[Fact]
	public void ALootedMineIsRepairedByTheServersStats() {
		using (var server = NewServer()) {
			var user = Player(server, "looted");
			user.Part("st")["mS"] = new JObject { ["a"] = new JObject { ["re"] = "a", ["iL"] = true } };
			using (var run = LogIn(server, "looted")) {
				string output = run.Finish("show looted", "tap okButton", "tap myDefenceIconPrefab(Clone)/inputElement", "show broken",
					"tap repairButton", "wait 2", "show repaired", "wait 31");
				Assert.Contains("window MineLootedAlertMenu\n  titleLabel: MERILAS LOOTED!", Last(output, "show looted"));
				Assert.Contains("myDefenceIconPrefab(Clone)/repairButton", Last(output, "show broken"));
				Assert.DoesNotContain("myDefenceIconPrefab(Clone)/collectButton", Last(output, "show broken"));
				Assert.Contains("myDefenceIconPrefab(Clone)/collectButton", Last(output, "show repaired"));
				Assert.DoesNotContain("myDefenceIconPrefab(Clone)/repairButton", Last(output, "show repaired"));
				Assert.DoesNotContain("! Exception", output);
			}
			Assert.False((bool)user.Part("st")["mS"]["a"]["iL"]);
			Assert.Equal("Shielded", (string)user.defences["a"]["_s"]);
		}
	}

	// A Mini Quest needs a troop (the potion attached stays until it goes); sent with a troop and a potion and finished now for crystal, it
	// comes back through the interval (game.completeExpeditions) with loot and a bonus item, and the
	// troop returns to the Camp; sent without the potion the troop is ambushed.
	[Fact]
	public void AnExpeditionWithATroopAndAnItemBringsLootAndTheTroopBack() {
		using (var server = NewServer()) {
			var user = Player(server, "explorer");
			using (var run = LogIn(server, "explorer")) {
				string output = run.Finish("tap regionA/inputElement", "wait 2", "tap button1",
					"tap expeditionIconPrefab(Clone)/inputElement",
					"tap itemSlots/Container/itemPrefab(Clone)/inputElement", "show items", "tap itemListPanel/itemContainer/itemPrefab(Clone)/inputElement",
					"tap startButton", "show no-troop", "tap button1", "tap unitSlots/Container/itemPrefab(Clone)/inputElement", "tap assignButton",
					"tap startButton", "show started", "tap startButton", "tap button2", "wait 2", "tap expeditionIconPrefab(Clone)/inputElement", "show result",
					"tap okButton", "tap okButton", "wait 31", "show collected",
					"tap expeditionIconPrefab(Clone)/inputElement", "tap unitSlots/Container/itemPrefab(Clone)/inputElement", "tap assignButton",
					"tap startButton", "tap startButton", "tap button2", "wait 2", "tap expeditionIconPrefab(Clone)/inputElement", "show ambushed", "tap button1", "wait 31");
				Assert.Contains("bodyLabel: You need to assign troops to be able to start the Quest!", Last(output, "show no-troop"));
				Assert.Contains("window ExpeditionInstanceMenu\n  titleLabel: BERRY HUNT", Last(output, "show started"));
				string result = Last(output, "show result");
				Assert.Contains("window ExpeditionResultMenu\n  titleLabel: MINI QUEST", result);
				Assert.Contains("itemsGrid/Container/itemPrefab(Clone)/resourceAmountLabel: 20", result);
				Assert.Contains("troopsGrid/Container/itemPrefab(Clone)/nameLabel: SOL", result);
				Assert.Contains("window ExpeditionBonusItemMenu\n  itemLabel: Holmwood Sap", result);
				Assert.Contains("bodyLabel: Your troops were ambushed", Last(output, "show ambushed"));
				Assert.DoesNotContain("! Exception", output);
			}
			// 20 Gold of loot, 2 crystal spent, one potion used, the sap kept; the Soldier lost in the ambush.
			Assert.Equal(120, user.gold);
			Assert.Equal(3, user.crystal);
			var items = user.Part("in")["i"].ToDictionary(i => (int)i["it"], i => (int)i["a"]);
			Assert.Equal(1, items[650]);
			Assert.Equal(1, items[600]);
			var camp = user.Part("vi")["b"].First(b => (int)b["id"] == 3);
			Assert.Empty(camp["heldIndTroops"]);
			Assert.Empty(user.Part("mi")["aE"]);
		}
	}

	// Upgraded: a Mini Quest of region b brings a gate upgrade (dUC), which upgrades the b mine's
	// Gate Device and shows DefenceUpgradedMenu; the upgraded mine reaches the server.
	[Fact]
	public void ARegionBQuestUpgradesTheMinesGateDevice() {
		using (var server = NewServer()) {
			var user = Player(server, "gatekeeper");
			user.Part("vi")["b"][0]["l"] = 1;
			user.Part("vi")["b"][0]["lNL"] = 1;
			user.defences["b"] = JObject.Parse(@"{""sId"":1,""r"":""b"",""l"":0,""_s"":""Active"",""_lC"":{""sec"":0,""usec"":0},
				""d"":{""p"":[{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""GateDevice"",""l"":0}],""s"":[{""_id"":""Start"",""s"":1},{""_id"":""End_RB"",""s"":2}]}}");
			using (var run = LogIn(server, "gatekeeper")) {
				string output = run.Finish("tap regionB/inputElement", "wait 2", "tap button1", "tap expeditionIconPrefab(Clone)/inputElement",
					"tap unitSlots/Container/itemPrefab(Clone)/inputElement", "tap assignButton",
					"tap itemSlots/Container/itemPrefab(Clone)/inputElement", "tap itemListPanel/itemContainer/itemPrefab(Clone)/inputElement",
					"tap startButton", "tap startButton", "tap button2", "wait 2", "tap expeditionIconPrefab(Clone)/inputElement", "show upgraded",
					"tap okButton", "tap okButton", "tap okButton", "wait 31");
				Assert.Contains("window DefenceUpgradedMenu\n  titleLabel: GATE DEVICES UPGRADED!", Last(output, "show upgraded"));
				Assert.DoesNotContain("! Exception", output);
			}
			Assert.Equal(1, (int)user.defences["b"]["d"]["p"][0]["l"]);
		}
	}

	// As a new player: the intro mine won and repaired becomes mine "a"; registered, the player
	// repairs it and goes through the editor's lessons (place a wall from its info, drag, duplicate,
	// turn, delete), then builds a tower with the credits left; the mine reaches the server.
	[Fact]
	public void ANewPlayerOwnsTheIntroMineAndLearnsTheDefenceEditor() {
		using (var server = NewServer())
		using (var run = new GameRun(server: "http://127.0.0.1:" + server.port)) {
			run.Do("wait 3", "tap button1", "tap regionA/inputElement", "wait 2", "tap IntroMineMapIcon(Clone)/inputElement", "wait 1",
				"tap attackButton", "wait 6", "tap tapButton", "wait 8", "tap GoldMine/guardLocation", "wait 25", "tap GoldMine", "wait 50", "show");
			run.WaitFor("VICTORY!");
			string output = run.Finish("tap button1", "wait 20", "show mine", "tap button1",
				"tap settingsButton", "tap loginButton", "tap registerButton", "type usernameText newbie", "tap registerButton", "wait 3", "tap button1", "tap button1",
				"tap myDefenceIconPrefab(Clone)/inputElement", "tap repairButton", "tap editButton", "wait 5", "tap button1",
				"tap addButton", "tap walls/inputElement", "tap infoButton", "tap button1", "tap placeButton", "wait 1", "show placed",
				"tap button1", "tap LogWall(Clone)/LogWall -2,-1,3", "show dragged", "tap button1", "tap duplicateButton", "tap rotateLeftButton", "tap rotateRightButton",
				"tap deleteButton", "tap button2", "wait 1", "tap button1", "tap button1", "text creditsAmountLabel",
				"tap addButton", "tap towers/inputElement", "tap placeButton#1", "wait 1", "text creditsAmountLabel", "tap closeButton", "wait 6", "wait 31");
			Assert.Contains("regionA/mineLocation/myDefenceIconPrefab(Clone)/inputElement", Last(output, "show mine"));
			Assert.Contains("bodyLabel: Drag the defence to move it.", Last(output, "show placed"));
			Assert.Contains("bodyLabel: Good. Place some more.", Last(output, "show dragged"));
			Assert.Contains("creditsAmountLabel: 19/20", output);
			Assert.Contains("creditsAmountLabel: 15/20", output);
			Assert.DoesNotContain("! Exception", output);
			Assert.Equal(new[] { "ForestTower", "LogWall" }, server.users["newbie"].defences["a"]["d"]["p"].Select(p => (string)p["t"]).OrderBy(t => t));
		}
	}

	// In the mine's editor a tower and a wall are built from their categories, the tower gets a unit
	// and a boost in its info; the credits bar follows, and the mine goes to the server on leaving.
	[Fact]
	public void TheDefenceEditorBuildsATowerWithAUnitAndABoostAndAWall() {
		using (var server = NewServer()) {
			var user = Player(server, "builder");
			user.defences["a"]["l"] = 1;
			using (var run = LogIn(server, "builder")) {
				string output = run.Finish("tap myDefenceIconPrefab(Clone)/inputElement", "tap editButton", "wait 5", "text creditsAmountLabel",
					"tap addButton", "show categories", "tap towers/inputElement", "show towers", "tap placeButton#1", "wait 1", "text creditsAmountLabel",
					"tap infoButton", "show info", "tap unitsTab/inputElement", "tap iconPrefab(Clone)/inputElement#1", "show units",
					"tap iconPrefab(Clone)/inputElement#2", "show unit-added", "tap boostsTab/inputElement", "tap boostIconSlots/iconPrefab(Clone)/inputElement",
					"show boosts", "tap iconCentreLocation/iconPrefab(Clone)/inputElement#1", "show boost-added", "tap closeButton", "wait 2", "text creditsAmountLabel",
					"tap addButton", "tap walls/inputElement", "tap placeButton", "wait 1", "text creditsAmountLabel", "tap closeButton", "wait 6", "wait 31");
				Assert.Contains("creditsAmountLabel: 29/30", output);
				Assert.Contains("towers/countLabel: 0/3\n  walls/label: WALLS\n  walls/countLabel: 1/6", Last(output, "show categories"));
				Assert.Contains("nameLabel: FOREST TOWER", Last(output, "show towers"));
				Assert.Contains("creditsAmountLabel: 25/30", output);
				Assert.Contains("window DefenceInfoMenu\n  titleLabel: FOREST TOWER\n  levelLabel: LEVEL 1", Last(output, "show info"));
				Assert.Contains("window DefenceEditUnitsMenu", Last(output, "show units"));
				Assert.Contains("titleLabel: ARCHER", Last(output, "show units"));
				Assert.Contains("unitsPanel/slotsPrefab(Clone)/iconPrefab(Clone)/levelLabel: 1", Last(output, "show unit-added"));
				Assert.Contains("window DefenceSelectBoostMenu\n  iconCentreLocation/iconPrefab(Clone)/titleLabel: SHARP SHOTS", Last(output, "show boosts"));
				Assert.Contains("boostsPanel/boostIconSlots/iconPrefab(Clone)/levelLabel: 1", Last(output, "show boost-added"));
				Assert.Contains("creditsAmountLabel: 22/30", output);
				Assert.Contains("creditsAmountLabel: 21/30", output);
				Assert.DoesNotContain("! Exception", output);
			}
			var placeables = user.defences["a"]["d"]["p"];
			Assert.Equal(new[] { "LogWall", "ForestTower", "LogWall" }, placeables.Select(p => (string)p["t"]));
			Assert.Equal("Archer", (string)placeables[1]["_iU"][0]["t"]);
			Assert.Equal(1, (int)placeables[1]["b"][0]["boostId"]);
		}
	}

	// The defence editor's checks: a full category refuses another defence; a placement beyond the mine's credits is refused.
	[Fact]
	public void TheEditorRefusesPastTheCategoryLimitAndTheCredits() {
		using (var server = NewServer()) {
			var user = Player(server, "crowded");
			var mine = user.defences["a"];
			mine["l"] = 1;
			var placed = (JArray)mine["d"]["p"];
			foreach (var t in new[] { "ForestTower", "ForestTower", "ForestTower", "Soldier", "Soldier", "Soldier", "Soldier", "RootTrap", "RootTrap" }) {
				placed.Add(new JObject { ["__type"] = "Freezer\\data\\defence\\" + (t == "ForestTower" ? "ForestTowerPlaceableDef" : "PlaceableDef"), ["t"] = t, ["l"] = t == "Soldier" ? 1 : 0 });
			}
			using (var run = LogIn(server, "crowded")) {
				string output = run.Finish("tap myDefenceIconPrefab(Clone)/inputElement", "tap editButton", "wait 5", "text creditsAmountLabel",
					"tap addButton", "tap towers/inputElement", "tap placeButton#1", "show limit", "tap button1", "tap closeButton", "wait 1",
					"tap addButton", "tap walls/inputElement", "tap placeButton", "wait 1", "text creditsAmountLabel",
					"tap addButton", "tap walls/inputElement", "tap placeButton", "show credits");
				Assert.Contains("creditsAmountLabel: 1/30", output);
				Assert.Contains("You have reached the limit of", Last(output, "show limit"));
				Assert.Contains("creditsAmountLabel: 0/30", output);
				Assert.Contains("You don't have enough credits left to place a Level 2 Log Wall", Last(output, "show credits"));
				Assert.DoesNotContain("! Exception", output);
			}
		}
	}

	// The location editor, for a player with creator privilege: a location loads from the codex
	// (guest.getLocationFull), a section is added, the location goes to the server (guest.sendLocation)
	// and into a slot, from which it loads again.
	[Fact]
	public void TheLocationEditorLoadsEditsSendsAndKeepsALocation() {
		using (var server = NewServer()) {
			Player(server, "maker").creatorPrivilege = 1;
			using (var run = LogIn(server, "maker")) {
				string output = run.Finish("tap locationEditorButton", "show load", "tap locationRightButton", "show bandits", "tap locationInfoButton", "wait 6",
					"tap editButton", "show edit", "tap scrollNewRightButton", "tap addButton", "show added", "tap confirmButton", "wait 3",
					"tap editButton", "tap exportButton", "type nameText Bandit Camp Two", "tap registerButton", "wait 2", "show sent",
					"tap exportButton", "tap slot1Button", "tap closeButton", "tap closeButton", "wait 6",
					"tap locationEditorButton", "tap slot1Button", "wait 6", "tap editButton", "show slot");
				Assert.Contains("window LocationLoadMenu\n  locationInfoLabel: CORRUPTED MINE", Last(output, "show load"));
				Assert.Contains("locationInfoLabel: BANDIT CAMP", Last(output, "show bandits"));
				Assert.Contains("existingSectionLabel: [Start],A,G,End_RA", Last(output, "show edit"));
				Assert.Contains("existingSectionLabel: [G],Start,A,G,End_RA", Last(output, "show added"));
				Assert.DoesNotContain("window SendLocationMenu", Last(output, "show sent"));
				Assert.Contains("existingSectionLabel: [G],Start,A,G,End_RA", Last(output, "show slot"));
				Assert.DoesNotContain("! Exception", output);
			}
			var sent = server.sentLocations.Single();
			Assert.Equal("Bandit Camp Two", (string)sent["name"]);
			Assert.Equal("maker", (string)sent["username"]);
			Assert.Equal(new[] { "G", "Start", "A", "G", "End_RA" }, sent["data"]["s"].Select(s => (string)s["_id"]));
		}
	}
}
