using System;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// The village's production buildings, as a returning player uses them: log in, enter the village,
// tap the building. Each test runs the game against its own server stand-in keeping that player; its pings
// are off, as its clock runs slower than the game's.
public class ProductionTests {
	/// <summary>
	/// Each entry is a village definition type name and a building id joined by a colon; Keeper
	/// splits it, so "BarracksDef:2" gives a __type ending in BarracksDef, id 2 and an x position
	/// of 4.
	/// </summary>
	static readonly string[] buildings = { "VillageBuildingDef:0", "BarracksDef:2", "TrainingCampDef:3", "ArchitectDef:4", "ArmouryDef:6", "MageTowerDef:7", "ApothecaryDef:9" };

	// A level-1 headquarters with the six production buildings at level 1, a rusty sword and what items are given.
	static GameServer Keeper(int gold = 300, int crystal = 8, string items = "{it:600}") {
		int port = GameServer.FreePort();
		var server = new GameServer(port).Start();
		server.settings["pingInterval"] = 3600;
		var user = new User { username = "keeper", password = "secret", gold = gold, crystal = crystal };
		var village = new JArray();
		foreach (var b in buildings) {
			// Only id 0 gets l and lNL of 1; every other building is stored at 0.
			int id = int.Parse(b.Split(':')[1]), level = id == 0 ? 1 : 0;
			// The doubled escaping leaves a single backslash between the namespace parts once the
			// JSON is parsed; x is twice the id, so no two buildings share a spot.
			village.Add(JObject.Parse("{__type:'Freezer\\\\data\\\\village\\\\" + b.Split(':')[0] + "',id:" + id + ",l:" + level + ",lNL:" + level + ",p:{x:" + 2 * id + ",y:0,z:0},r:0,status:{type:'Idle'}}"));
		}
		user.parts["vi"] = new JObject { ["b"] = village };
		user.parts["pr"] = JObject.Parse("{h:{helmetId:-1,torsoId:-1,armsId:-1,handsId:-1,legsId:-1,weaponId:0},lXP:1,lHQ:1,tES:1,lRN:99}");
		// Slot 0 holds item 401 in every case; a non-empty items string is appended with in:1
		// inserted, so the default "{it:600}" becomes "{in:1,it:600}" in slot 1, while "" leaves
		// slot 0 alone.
		user.parts["in"] = JObject.Parse("{i:[{in:0,it:401,a:1}" + (items.Length > 0 ? "," + items.Replace("{it", "{in:1,it") : "") + "]}");
		user.parts["mi"] = JObject.Parse("{mC:[2]}");
		// The record is stored under its username, which is the name Open logs in with.
		server.users[user.username] = user;
		return server;
	}

	static GameRun Open(GameServer server, string building) {
		// The waits let the login and the village scene load before the next tap; the last tap
		// opens the named building's menu, and the run is handed back for the test to go on with.
		return new GameRun(server: "http://127.0.0.1:" + server.port).Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton",
			"type usernameText keeper", "type passwordText secret", "tap confirmButton", "wait 5",
			"tap myVillageMapIcon/inputElement", "tap myVillageMapIcon/editButton", "wait 5", "tap " + building + "/inputElement");
	}

	/// <summary>
	/// Counts "&gt; show" echoes back from the end, so back 1 is the last dump and back 3 the third
	/// to last. A dump runs from its echo to the next "&gt; " after the six characters of "&gt;
	/// show", or to the end of output. The output needs at least back echoes, because a miss leaves
	/// at at -1 and the next call then throws.
	/// </summary>
	static string Show(string output, int back = 1) {
		int at = output.Length;
		for (int i = 0; i < back; i++) at = output.LastIndexOf("> show", at - 1);
		int end = output.IndexOf("> ", at + 6);
		return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
	}

	/// <summary>
	/// Fails the test if "! " or the word Exception appears anywhere in the output.
	/// </summary>
	static void Clean(string output) {
		Assert.DoesNotContain("! ", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void BarracksRecruitsTwoKindsIntoTheCampAndAnUpgradedUnitComesOutUpgraded() {
		using (var server = Keeper())
		using (var run = Open(server, "barracks")) {
			// The first recruit is started with Do, so the notification file can be read before
			// Finish carries on with the same run.
			run.Do("tap recruitTab/inputElement", "tap recruitButton/inputElement#1").Show();
			// The recruit's local notification is scheduled for when it is done.
			Assert.Contains("\tTroops recruited!", System.IO.File.ReadAllText(System.IO.Path.Combine(run.prefs, "notifications.txt")));
			// The five shows come in order: Show(output, 5) is the queue after the second recruit,
			// 4 the camp, 3 the upgrade tab, 2 the upgrade started, and Show(output) the camp
			// again. The wait 21 outlasts the 20 SEC that the upgrade row states.
			string output = run.Finish("tap recruitButton/inputElement#2", "show",
				"wait 12", "tap campButton", "wait 1", "show",
				"tap barracksButton", "tap upgradeTab/inputElement", "show", "tap upgradeUnitButton/inputElement#1", "show", "wait 21",
				"tap recruitTab/inputElement", "tap campButton", "wait 1", "show");
			Assert.Contains("descriptionLabel: RECRUITING TROOPS", Show(output, 5));
			Assert.Contains("levelLabel: Level 1 Soldier", Show(output, 4));
			Assert.Contains("levelLabel: Level 1 Archer", Show(output, 4));
			// Two recruits, one of each kind, against a capacity of five.
			Assert.Contains("campLabel: CAMP: 2/5 troops", Show(output, 4));
			// The upgrade row shows what the upgrade to level 2 costs and takes.
			Assert.Contains("titleLabel: SOLDIER\n  upgradePanel/itemContainer/itemPrefab(Clone)/costLabel: 30 G\n  upgradePanel/itemContainer/itemPrefab(Clone)/timeLabel: 20 SEC", Show(output, 3));
			Assert.Contains("descriptionLabel: UPGRADING SOLDIER TO LEVEL 2", Show(output, 2));
			Assert.Contains("levelLabel: Level 2 Soldier", Show(output));
			Assert.Contains("levelLabel: Level 1 Archer", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void CampTroopsLeadToTheBarracksAndAShieldIsBoughtWithCrystalsOrRefused() {
		using (var server = Keeper(crystal: 8))
		using (var run = Open(server, "trainingCamp")) {
			// shield2 is tried first and costs 12 crystals against the 8 given; after its refusal
			// is dismissed, shield1 is bought.
			string output = run.Finish("tap troopsTab/inputElement", "show", "tap shieldTab/inputElement", "tap shield2/buyButton", "wait 2", "show",
				"tap button1", "tap shield1/buyButton", "wait 2", "show", "tap troopsTab/inputElement", "tap barracksButton", "wait 1", "show");
			Assert.Contains("campLabel: CAMP: 0/5 troops", Show(output, 4));
			Assert.Contains("bodyLabel: YOU NEED 12 CRYSTALS FOR THIS SHIELD", Show(output, 3));
			Assert.Contains("Your village is currently protected by a shield.", Show(output, 2));
			Assert.Contains("window VillageBarracksMenu", Show(output));
			Assert.Contains("recruitButton", Show(output));
			// 8 crystals given and 3 left means shield1 took 5, and the refused shield took none.
			Assert.Equal(3, server.users["keeper"].crystal);
			Clean(output);
		}
	}

	[Fact]
	public void MageTowerEnchantsAnItemFinishedNowAndUpgradesAnEnchantment() {
		// With no extra item, the rusty sword in slot 0 is the only thing to enchant.
		using (var server = Keeper(items: ""))
		using (var run = Open(server, "mageTower")) {
			// Six shows in order: the refusal on the second icon, the enchant in progress, the
			// slot after finishButton, the slot after removeButton, the recipe upgrade in
			// progress, and the recipe 16 seconds later.
			string output = run.Finish("tap enchantTab/inputElement", "tap slot1/inputElement#1", "tap iconPrefab(Clone)/inputElement#2", "show",
				"tap button1", "tap iconPrefab(Clone)/inputElement#1", "wait 1", "show", "tap slot1/inputElement#1", "tap finishButton", "wait 1",
				"tap slot1/inputElement#1", "show", "tap removeButton", "wait 1", "tap slot1/inputElement#1", "show", "tap backButton",
				"tap recipesTab/inputElement", "tap icon/inputElement#1", "tap upgradeButton", "tap confirmUpgradeButton/inputElement", "wait 1", "show", "wait 16", "show");
			Assert.Contains("titleLabel: D'OH!", Show(output, 6));
			Assert.Contains("descriptionLabel: ENCHANTING RUSTY SWORD WITH LEVEL 1 SHARPNESS", Show(output, 5));
			Assert.Contains("existingEnchantmentIcon/levelLabel: 1", Show(output, 4));
			// After removeButton, the sword's enchantment icon is gone.
			Assert.DoesNotContain("existingEnchantmentIcon/levelLabel", Show(output, 3));
			Assert.Contains("descriptionLabel: UPGRADING SHARPNESS TO LEVEL 2", Show(output, 2));
			Assert.Contains("levelLabel: LEVEL 2", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void LaboratoryCreatesAPotionAndAScrollUntilItsQueueIsFull() {
		using (var server = Keeper())
		using (var run = Open(server, "laboratory")) {
			// Each create button is tapped twice. The second potion lacks ingredients, and the
			// second scroll finds the queue already full with the first potion and scroll; wait 22
			// lets both of them finish.
			string output = run.Finish("tap createTab/inputElement", "tap createButton/inputElement#1", "tap createButton/inputElement#1", "show",
				"tap button1", "tap scrollsTab/inputElement", "tap createButton/inputElement#1", "tap createButton/inputElement#1", "show",
				"tap button1", "wait 22", "show", "tap createTab/inputElement", "show");
			Assert.Contains("bodyLabel: You don't have all the ingredients needed to create a Health Potion!", Show(output, 4));
			Assert.Contains("descriptionLabel: CREATING HEALTH POTION", Show(output, 3));
			Assert.Contains("bodyLabel: You have run out of queue slots!", Show(output, 3));
			Assert.Contains("itemPrefab(Clone)/amountLabel: 1", Show(output, 2));
			Assert.Contains("itemPrefab(Clone)/amountLabel: 1", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void ArmouryCraftsAWeaponAndAnArmourPiece() {
		// With 30 gold, the third weapon's craft opens the crystal offer that Show(output, 4)
		// checks.
		using (var server = Keeper(gold: 30))
		using (var run = Open(server, "armoury")) {
			// The wait 11 after the first craft lets it finish before the next ones start; the
			// torso craft's result is checked last, on its own tab.
			string output = run.Finish("tap craftTab/inputElement", "tap craftButton/inputElement#1", "wait 11", "tap torsoTab/inputElement", "tap craftButton/inputElement#1",
				"tap weaponTab/inputElement", "tap craftButton/inputElement#3", "show", "tap closeButton", "tap craftButton/inputElement#2", "show",
				"tap button1", "wait 11", "show", "tap torsoTab/inputElement", "show");
			Assert.Contains("descriptionLabel: You can use Skylithium Crystal to craft a Short Bow", Show(output, 4));
			Assert.Contains("infoLabel: 5 Damage", Show(output, 4));
			Assert.Contains("bodyLabel: You need a Armoury L2 to craft a Iron Sword", Show(output, 3));
			Assert.Contains("amountLabel: 1", Show(output, 2));
			Assert.Contains("titleLabel: LEATHER TUNIC", Show(output));
			Assert.Contains("amountLabel: 1", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void ArchitectUpgradesADefenceAndABoost() {
		using (var server = Keeper())
		using (var run = Open(server, "architect")) {
			// The forest tower upgrade is refused at this architect level; the walls upgrade is
			// checked after 10 seconds and the boost after 15.
			string output = run.Finish("tap placeablesTab/inputElement", "tap upgradeButton/inputElement#1", "show", "tap button1",
				"tap wallsTab/inputElement", "tap placeableStateIcon/inputElement#1", "tap upgradeButton", "tap confirmUpgradeButton/inputElement", "wait 1", "show",
				"wait 10", "show", "tap boostsTab/inputElement", "tap boostIcon/inputElement#1", "tap upgradeButton", "tap confirmUpgradeButton/inputElement",
				"wait 1", "show", "wait 15", "show");
			Assert.Contains("bodyLabel: You need a Architect L2 to upgrade your Forest Towers", Show(output, 5));
			Assert.Contains("descriptionLabel: UPGRADING LOG WALLS TO LEVEL 2", Show(output, 4));
			Assert.Contains("levelLabel: LEVEL 2", Show(output, 3));
			Assert.Contains("nextLevelReqLabel: Fully Upgraded!", Show(output, 3));
			Assert.Contains("descriptionLabel: UPGRADING SHARP SHOTS TO LEVEL 2", Show(output, 2));
			Assert.Contains("levelLabel: LEVEL 2", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void ARecruitWithoutTheGoldAsksForIt() {
		// With no gold, the first recruit must open the gold menu and start nothing.
		using (var server = Keeper(gold: 0))
		using (var run = Open(server, "barracks")) {
			string output = run.Finish("tap recruitTab/inputElement", "tap recruitButton/inputElement#1", "wait 1", "show");
			Assert.Contains("window NotEnoughGoldMenu", Show(output));
			Assert.DoesNotContain("RECRUITING", Show(output));
			Clean(output);
		}
	}

	[Fact]
	public void RecruitsQueueOneAfterAnotherUpToTheCampsCapacityAndAFullCampTakesAnUpgrade() {
		using (var server = Keeper())
		using (var run = Open(server, "barracks")) {
			// Six recruits go against five camp places, so the sixth is refused with CAMP FULL
			// while the queue runs. After wait 8 the camp is neither empty nor full, so recruits
			// finish one at a time; 25 seconds later it is full and idle.
			string output = run.Finish("tap recruitTab/inputElement", "tap recruitButton/inputElement#1", "tap recruitButton/inputElement#1", "tap recruitButton/inputElement#1",
				"tap recruitButton/inputElement#2", "tap recruitButton/inputElement#2", "tap recruitButton/inputElement#1", "show", "tap button1", "wait 8", "show", "wait 25", "show",
				"tap upgradeTab/inputElement", "tap upgradeUnitButton/inputElement#1", "show");
			Assert.Contains("titleLabel: CAMP FULL!", Show(output, 4));
			Assert.Contains("descriptionLabel: RECRUITING TROOPS", Show(output, 4));
			Assert.DoesNotContain("campLabel: 0/5 troops", Show(output, 3));
			Assert.DoesNotContain("campLabel: 5/5 troops", Show(output, 3));
			Assert.Contains("campLabel: 5/5 troops", Show(output, 2));
			Assert.DoesNotContain("RECRUITING", Show(output, 2));
			// A full camp takes an upgrade, which adds no troop.
			Assert.Contains("descriptionLabel: UPGRADING SOLDIER TO LEVEL 2", Show(output));
			Clean(output);
		}
	}
}
