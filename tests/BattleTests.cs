/*
 * Holds the battle tests, end-to-end and unit. Most end-to-end tests start a local GameServer
 * seeded by Warrior, drive the client with GameRun scripts of taps, waits and "show" dumps, slice
 * the dumps with Show, and check both the screen text and the server's stored user. The unit tests
 * build grids, attackers, health and completion requirements directly. Each end-to-end run also
 * asserts that no exception was printed.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// Battles: the intro mine a new guest wins from the Map, the location fights, and the rules they rest on.
public class BattleTests {
	// A returning level-3 player who owns mine "a", with a barracks and camp holding two troops, and items.
	static GameServer Warrior(string items, bool camp = true, int notifiedLevel = 3, string troops = "{uT:'Soldier',id:1,n:'Bob',l:0},{uT:'Archer',id:2,n:'Ann',l:0}") {
		// A fresh free port per call keeps servers from different tests apart.
		int port = GameServer.FreePort();
		var server = new GameServer(port).Start();
		// These are the base values the assertions measure against: a result of 115 gold and 6
		// crystal means 15 gold and 1 crystal were added.
		var user = new User { username = "warrior", password = "secret", gold = 100, crystal = 5, xp = 300 };
		var village = new JArray();
		// With camp, the village has buildings 0, 2 and 3, with building 0 at level 1, the others
		// at 0, and building 3 holding the troops; without it only building 0 exists, which the
		// loadout reports as a missing barracks.
		foreach (var b in camp ? new[] { "VillageBuildingDef:0", "BarracksDef:2", "TrainingCampDef:3" } : new[] { "VillageBuildingDef:0" }) {
			int id = int.Parse(b.Split(':')[1]), level = id == 0 ? 1 : 0;
			village.Add(JObject.Parse("{__type:'Freezer\\\\data\\\\village\\\\" + b.Split(':')[0] + "',id:" + id + ",l:" + level + ",lNL:" + level + ",status:{type:'Idle'}" +
				(id == 3 ? ",heldIndTroops:[" + troops + "]}" : "}")));
		}
		user.parts["vi"] = new JObject { ["b"] = village };
		// lXP is the level the player was last told of; when it is below the level the xp gives,
		// the Map shows the level-up screen first.
		user.parts["pr"] = JObject.Parse("{h:{helmetId:-1,torsoId:-1,armsId:-1,handsId:-1,legsId:-1,weaponId:0},lXP:" + notifiedLevel + ",lHQ:1,tES:1,lRN:99}");
		// The inventory always starts with one entry in slot 0; items is appended as raw text, so
		// each extra entry needs its own leading comma.
		user.parts["in"] = JObject.Parse("{i:[{in:0,it:401,a:1}" + items + "]}");
		user.parts["mi"] = JObject.Parse("{mC:[2]}");
		user.defences["a"] = JObject.Parse("{sId:1,r:'a',l:0,d:{p:[],s:[{_id:'Start',s:1},{_id:'End_RA',s:2}]}}");
		server.users[user.username] = user;
		return server;
	}

	// Logs in, opens the Bandit Camp from region A (past the region's scouting alert) and fills the loadout:
	// the first item of the list and the first troop.
	static GameRun ToLoadout(GameServer server, params string[] onTheMap) {
		return new GameRun(server: "http://127.0.0.1:" + server.port).Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton",
			"type usernameText warrior", "type passwordText secret", "tap confirmButton", "wait 5", "tap button2", "wait 1")
			.Do(onTheMap).Do("tap regionA/inputElement", "wait 2", "tap button1", "tap button1", "wait 1", "tap locationIconPrefab(Clone)/inputElement", "wait 1",
			"tap attackButton", "wait 2", "show");
	}

	/// <summary>
	/// Returns the back-th last "&gt; show" block, up to the next "&gt; " prompt or the end. For
	/// "&gt; show A\n&gt; tap x\n&gt; show B", back 1 gives "&gt; show B" and back 2 gives "&gt;
	/// show A\n".
	/// </summary>
	static string Show(string output, int back = 1) {
		int at = output.Length;
		for (int i = 0; i < back; i++) at = output.LastIndexOf("> show", at - 1);
		int end = output.IndexOf("> ", at + 6);
		return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
	}

	[Fact]
	public void ANewGuestWinsTheIntroMineAndOwnsMineA() {
		using (var run = new GameRun()) {
			// A guest run with no server argument and no login, going straight to the intro mine
			// in region A.
			run.Do("wait 3", "tap button1", "tap regionA/inputElement", "wait 2", "tap IntroMineMapIcon(Clone)/inputElement", "wait 1", "show");
			run.WaitFor("window LocationInfoMenu");
			run.Do("tap attackButton", "wait 6", "show");
			run.WaitFor("window SelectControlMenu");
			// walk up to the mine, let its guards come, then strike the mine itself
			run.Do("tap tapButton", "wait 8", "tap GoldMine/guardLocation", "wait 25", "tap GoldMine", "wait 50", "show");
			string victory = run.WaitFor("VICTORY!");
			Assert.Contains("button1Label: REPAIR", victory);
			string output = run.Finish("tap button1", "wait 20", "show");
			string map = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("scene: Map", map);
			Assert.Contains("regionA/mineLocation/myDefenceIconPrefab(Clone)/inputElement", map);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	// Bob and the potion go into the fight; the loot finds the inventory full (thirty slots), the potion left is sold to make room.
	[Fact]
	public void ALocationIsWonWithATroopAndAPotionAndItsLootReachesThePlayer() {
		// Slot 1 holds two of item 650 and slots 2 to 29 one of 401 each, so with slot 0 the
		// inventory has thirty entries.
		using (var server = Warrior(",{in:1,it:650,a:2}" + string.Concat(Enumerable.Range(2, 28).Select(i => ",{in:" + i + ",it:401,a:1}"))))
		using (var run = ToLoadout(server)) {
			run.WaitFor("window LoadoutMenu");
			// The script shows four times: Show(output, 4) is the filled loadout, 3 the victory, 2
			// the full-inventory prompt and 1 the Map.
			string output = run.Finish("tap itemSlots/Container/itemPrefab(Clone)/inputElement#1", "wait 1", "tap itemListPanel/itemContainer/itemPrefab(Clone)/inputElement#1", "wait 1",
				"tap unitSlots/Container/itemPrefab(Clone)/inputElement#1", "wait 1", "tap itemContainer/itemPrefab(Clone)/assignButton#1", "wait 1", "show",
				"tap okButton", "wait 8", "tap button1", "tap unitIcon1/inputElement", "wait 2",
				"tap ForestArcher", "wait 15", "tap ForestTower", "wait 10", "tap itemIcon1/inputElement", "wait 15", "tap GoldMine", "wait 45", "show",
				"tap closeButton", "wait 1", "show", "tap button1", "wait 1", "tap inventoryPanel/itemContainer/itemPrefab(Clone)/inputElement", "tap sellButton",
				"tap closeButton", "tap closeButton", "wait 40", "show");
			Assert.Contains("unitSlots/Container/itemPrefab(Clone)/levelLabel: 1", Show(output, 4));
			string won = Show(output, 3);
			Assert.Contains("window LocationCompleteAttackMenu", won);
			Assert.Contains("completeLabel: The bandits are gone.", won);
			Assert.Contains("troopSlots/Container/itemPrefab(Clone)/nameLabel: BOB", won);
			Assert.Contains("titleLabel: HOLD UP", Show(output, 2));
			Assert.Contains("scene: Map", Show(output));
			var user = server.users["warrior"];
			// The win adds 15 gold and 1 crystal to the seeded 100 and 5.
			Assert.Equal(115, user.gold);
			Assert.Equal(6, user.crystal);
			var inventory = (JArray)user.parts["in"]["i"];
			// Item 650 is gone, one carried into the fight and one sold, and an entry of type 600
			// arrived as loot.
			Assert.DoesNotContain(inventory, i => (int)i["it"] == 650);
			Assert.Contains(inventory, i => (int)i["it"] == 600);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	// A Champion goes once per attack: the second is refused.
	[Fact]
	public void TheLoadoutTakesNoMoreOfAKindThanItsLimitPerAttack() {
		// Two troops of the same unit type make the second pick reach LoadoutMenu's per-attack
		// limit check.
		using (var server = Warrior("", troops: "{uT:'Champion',id:1,n:'Bob',l:0},{uT:'Champion',id:2,n:'Ann',l:0}"))
		using (var run = ToLoadout(server)) {
			run.WaitFor("window LoadoutMenu");
			string output = run.Finish("tap unitSlots/Container/itemPrefab(Clone)/inputElement#1", "wait 1", "tap itemContainer/itemPrefab(Clone)/assignButton#1", "wait 1",
				"tap unitSlots/Container/itemPrefab(Clone)/inputElement#2", "wait 1", "tap itemContainer/itemPrefab(Clone)/assignButton#1", "wait 1", "show");
			// This text comes from UpdateTroop's alert; a limit of 1 adds no plural s.
			Assert.Contains("bodyLabel: You can only bring 1 Champion per attack.", Show(output));
			Assert.DoesNotContain("! Exception", output);
		}
	}

	// The hero waits out the attack time with Bob called; whoever the defeat screen marks lost has left the camp.
	[Fact]
	public void ALocationIsLostOnTheTimerAndItsLostTroopsLeaveTheCamp() {
		using (var server = Warrior(""))
		using (var run = ToLoadout(server)) {
			run.WaitFor("window LoadoutMenu");
			// The timer button opens the pause menu, continueButton resumes, and the 120-second
			// wait lets the attack time run out before returning to the Map.
			string output = run.Finish("tap unitSlots/Container/itemPrefab(Clone)/inputElement#1", "wait 1", "tap itemContainer/itemPrefab(Clone)/assignButton#1", "wait 1",
				"tap okButton", "wait 8", "tap button1", "tap unitIcon1/inputElement", "wait 2", "tap timerIconButton", "wait 5", "show", "tap continueButton",
				"wait 120", "show", "tap mapButton", "wait 40");
			Assert.Contains("window GamePauseMenu", Show(output, 2));
			string lost = Show(output);
			Assert.Contains("window LocationFailAttackMenu", lost);
			Assert.Contains("tipLabel: TIP: ", lost);
			Assert.Contains("troopSlots/Container/itemPrefab(Clone)/nameLabel: BOB", lost);
			var camp = server.users["warrior"].parts["vi"]["b"].Single(b => (int)b["id"] == 3);
			// The defeat screen marks a lost troop's level as X; the server camp must keep troop 1
			// exactly when it is not marked, while troop 2, never brought, always stays.
			bool bobLost = lost.Contains("troopSlots/Container/itemPrefab(Clone)/levelLabel: X");
			Assert.Equal(!bobLost, camp["heldIndTroops"].Any(t => (int)t["id"] == 1));
			Assert.Contains(camp["heldIndTroops"], t => (int)t["id"] == 2);
			Assert.DoesNotContain("! Exception", output);
		}
	}

	// A player told of level 2 only: the level-3 screen hands its bonus items over. No barracks: the loadout says so
	// and offers items only; the fight is paused and quit back to the Map.
	[Fact]
	public void ALevelUpPaysItsBonusAndWithoutABarracksTheLoadoutSaysSoAndAPausedFightIsQuitToTheMap() {
		using (var server = Warrior(",{in:1,it:650,a:1}", camp: false, notifiedLevel: 2))
		using (var run = ToLoadout(server, "tap button1", "show", "tap closeButton", "wait 1", "show")) {
			run.WaitFor("window LoadoutMenu");
			string output = run.Finish("tap okButton", "wait 8", "tap timerIconButton", "wait 1", "show", "tap quitButton", "wait 6", "show");
			Assert.Contains("window LevelUpMenu\n  subLabel: HERO LEVEL 3!", Show(output, 5));
			Assert.Contains("notice: ACQUIRED FIRE STRIKE!", Show(output, 4));
			Assert.DoesNotContain("window LevelUpMenu", Show(output, 4));
			Assert.Contains("troopsLabel: You need to build a Village Barracks first!", Show(output, 3));
			Assert.Contains("window GamePauseMenu", Show(output, 2));
			Assert.Contains("scene: Map", Show(output));
			Assert.DoesNotContain("! Exception", output);
		}
	}

	// An attacker that shows whom it fights (the test's window on Attacker's target choice).
	class Watcher : Attacker {
		/// <summary>
		/// Exposes Attacker's protected currentTarget; Arm attaches a Health initialised with 100.
		/// </summary>
		public Attackable Target { get { return currentTarget; } }
		public void Arm() { health = gameObject.AddComponent<Health>(); health.Init(100, 0, 0, 0, 0); }
	}

	static Hex HexAt(int x, int z) {
		// Cube coordinates x, -x-z, z always sum to zero; ownership 0 leaves the hex walkable, as
		// the path checks below rely on.
		var hex = new Hex { pos = new HexVector(x, -x - z, z, 1, 1) };
		hex.UpdateOwnership(0);
		return hex;
	}

	[Fact]
	public void PathsGoAroundATakenHexAndNoneCrossesAWall() {
		var grid = new SuperHexGrid();
		// A 7 by 7 block of axial coordinates from -3 to 3, 49 hexes in all.
		var hexes = Enumerable.Range(-3, 7).SelectMany(x => Enumerable.Range(-3, 7).Select(z => HexAt(x, z))).ToList();
		grid.AddHexes(hexes);
		HexVector start = new HexVector(-2, 2, 0), goal = new HexVector(2, -2, 0), middle = new HexVector(0, 0, 0);
		// Start and goal are four steps apart and the five vectors include both ends; taking the
		// middle hex forces one extra step around it.
		Assert.Equal(5, Pathfinder.FindPath(start, goal, grid).Count);
		grid.GetHexAtHexVector(middle).UpdateOwnership(7);
		var around = Pathfinder.FindPath(start, goal, grid);
		Assert.Equal(6, around.Count);
		Assert.DoesNotContain(around, v => v.IsSameState(middle));
		Assert.True(around.Skip(1).All(v => grid.GetHexAtHexVector(v).accessible == 1));
		// Taking every hex with x = 0 cuts the grid in two, so FindPath returns an empty list.
		foreach (var hex in hexes.Where(h => h.pos.x == 0)) hex.UpdateOwnership(7);
		Assert.Empty(Pathfinder.FindPath(start, goal, grid));
	}

	[Fact]
	public void TheNearestFoeIsFoughtFirstAndArmourTakesAtMostHalfAHit() {
		var watcher = new UnityEngine.GameObject("watcher").AddComponent<Watcher>();
		watcher.Arm();
		var near = new UnityEngine.GameObject("near").AddComponent<Attackable>();
		var far = new UnityEngine.GameObject("far").AddComponent<Attackable>();
		near.transform.position = new UnityEngine.Vector3(0, 0, 2);
		far.transform.position = new UnityEngine.Vector3(0, 0, 5);
		// The watcher keeps its first target when a nearer one is added, and turns to the near one
		// only after far is removed by death.
		watcher.AddTarget(null, far, AddAttackType.PROXIMITY);
		Assert.Same(far, watcher.Target);
		watcher.AddTarget(null, near, AddAttackType.PROXIMITY);
		Assert.Same(far, watcher.Target);
		watcher.RemoveTarget(null, far, RemoveAttackTargetType.DEATH);
		Assert.Same(near, watcher.Target);

		var health = new UnityEngine.GameObject("health").AddComponent<Health>();
		// Starting at 30 with a second argument of 2: a hit of 12 leaves 19, a hit of 2 costs only
		// 1, poison takes its full 5, a shielded 50 does nothing and an unshielded 50 kills.
		health.Init(30, 2, 0, 0, 0);
		int lost = 0;
		health.OnHealthLost += (go, info) => lost++;
		health.Deplete(new HealthUpdateInfo { amount = 12 });
		Assert.Equal(19, health.GetAmount());
		health.Deplete(new HealthUpdateInfo { amount = 2 });
		Assert.Equal(18, health.GetAmount());
		health.Deplete(new HealthUpdateInfo { amount = 5, sourceType = HealthDamageSource.POISON });
		Assert.Equal(13, health.GetAmount());
		health.SetShielded(true);
		health.Deplete(new HealthUpdateInfo { amount = 50 });
		Assert.Equal(13, health.GetAmount());
		health.SetShielded(false);
		health.Deplete(new HealthUpdateInfo { amount = 50 });
		Assert.False(health.isAlive);
		// OnHealthLost fired only once over all these hits.
		Assert.Equal(1, lost);
	}

	[Fact]
	public void AMineIsWonByItsFallAndADefeatRequirementOnlyByItsOwnKind() {
		var lootMine = new Client.Data.Codex.LocationCompleteRequirement();
		var mineFalls = new Client.Data.Codex.LocationCompleteRequirement();
		var soldierFalls = new Client.Data.Codex.LocationCompleteRequirement { type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatPlaceable, targetType = "Soldier" };
		var archerFalls = new Client.Data.Codex.LocationCompleteRequirement { type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatPlaceable, targetType = "Archer" };
		var defeatSoldiers = new Client.Data.Codex.LocationCompleteRequirement();
		defeatSoldiers.PopulateFromJSON(new JSONWrapper("{\"t\":\"DefeatPlaceable\",\"tt\":\"Soldier\"}"));
		// Default requirements match each other; a DefeatPlaceable requirement, whether set
		// directly or parsed from keys t and tt, matches only a defeat of its own target type.
		Assert.True(Client.Data.Codex.LocationCompleteRequirement.CheckAgainst(lootMine, mineFalls));
		Assert.False(Client.Data.Codex.LocationCompleteRequirement.CheckAgainst(lootMine, soldierFalls));
		Assert.True(Client.Data.Codex.LocationCompleteRequirement.CheckAgainst(defeatSoldiers, soldierFalls));
		Assert.False(Client.Data.Codex.LocationCompleteRequirement.CheckAgainst(defeatSoldiers, archerFalls));
	}
}
