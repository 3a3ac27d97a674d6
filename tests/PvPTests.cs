using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// PvP (scouting, attacks, village raids) and the defensive and camp raid reports.
public class PvPTests {
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		// Only the test's own players: no creator accounts to scout.
		var server = new GameServer(port).Start();
		server.users.Clear();
		return server;
	}

	// A returning player past the first quests, who owns mine "a" and has two troops in the training camp.
	static User Player(GameServer server, string name, int gold = 100, int xp = 0) {
		// A lastUpdate one hour back leaves the player away; the online-raid test sets it to now
		// instead.
		var user = new User { username = name, password = "secret", dateAdded = DateTime.UtcNow, lastUpdate = DateTime.UtcNow.AddHours(-1) };
		// Gold and xp come in through resources, with 5 crystals. The camp's two troops have ids 1
		// and 2, which the raid tests count and remove. Mine "a" starts with an empty p list, and
		// tests append placeables to it.
		GameServer.TakeFullData(user, JObject.Parse(@"{""village"":{""sId"":1,""b"":[{""__type"":""Freezer\\data\\village\\VillageBuildingDef"",""id"":0,""l"":0},
			{""__type"":""Freezer\\data\\village\\TrainingCampDef"",""id"":3,""l"":0,""heldIndTroops"":[{""uT"":""Soldier"",""id"":1,""n"":""Ann"",""l"":0},{""uT"":""Soldier"",""id"":2,""n"":""Bo"",""l"":0}]}]},
			""missions"":{""sId"":1,""mC"":[2,10]}, ""resources"":{""g"":" + gold + @",""c"":5,""xp"":" + xp + @"},
			""defences"":{""d"":{""a"":{""sId"":1,""r"":""a"",""l"":0,""d"":{""p"":[],""s"":[{""_id"":""Start"",""s"":11},{""_id"":""A"",""s"":12},{""_id"":""End_RA"",""s"":99}]}}}}}"));
		server.users[name] = user;
		return user;
	}

	// A report as the server keeps it for the defender after an attack on their mine.
	static void Attacked(GameServer server, User defender, string attacker, bool looted) {
		// The sequence rises before it is used, so the first report gets _id "r1" and sId 1, and
		// the next gets "r2" and 2.
		defender.defensiveReportSequence++;
		// Reuses the defender's list or creates and stores a new one; the value of the assignment
		// is that new list.
		var reports = server.defensiveReports.TryGetValue(defender.username, out var list) ? list : server.defensiveReports[defender.username] = new List<JObject>();
		// Each report is dated five minutes back and carries both names, pD 40 and gL 60. wL is 1
		// when looted and 0 otherwise, and the defender's side holds one of item 400.
		reports.Add(JObject.Parse(@"{""_id"":""r" + defender.defensiveReportSequence + @""",""d"":{""sec"":" + GameServer.Sec(DateTime.UtcNow.AddMinutes(-5)) + @"},""r"":""a"",""pD"":40,
			""wL"":" + (looted ? 1 : 0) + @",""gL"":60,""at"":""" + attacker + @""",""de"":""" + defender.username + @""",""dR"":{""u"":""" + defender.username + @""",""tC"":-10,""i"":[{""it"":400,""a"":1}]},
			""aR"":{""u"":""" + attacker + @""",""tC"":10},""sId"":" + defender.defensiveReportSequence + @",""hCXP"":false,""hCL"":false,""hSR"":false,""aL"":1}"));
	}

	static GameRun LogIn(GameServer server, string name, string prefs = null) {
		// Passing the same prefs directory to a later GameRun lets both runs share client state,
		// as the sequence test does.
		var run = new GameRun(prefs, "http://127.0.0.1:" + server.port);
		return run.Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText " + name, "type passwordText secret", "tap confirmButton", "wait 5");
	}

	static string Last(string output, string command) {
		// Returns everything from the last echo of the command to the end of output, including any
		// later commands' dumps. "show" also matches an echo such as "> show info". A command
		// absent from the output makes Substring throw.
		return output.Substring(output.LastIndexOf("> " + command));
	}

	[Fact]
	public void AScoutFindsAnotherPlayersMineAndLootsIt() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			using (var run = LogIn(server, "alice")) {
				// The wait 60 after tapping the gold mine gives the hero time to reach and loot it
				// before the final show.
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1",
					"tap playerDefenceIconPrefab(Clone)/inputElement", "wait 1", "show info", "tap attackButton", "wait 15", "tap GoldMine", "wait 60", "show");
				string info = Last(output, "show info");
				Assert.Contains("window MapUserDefenceInfoMenu", info);
				Assert.Contains("usernameLabel: bob", info);
				Assert.Contains("titleLabel: MERILAS MINE", info);
				// All of bob's 100 gold is offered as loot.
				Assert.Contains("goldToLoot/mainLabel: 100", info);
				string won = Last(output, "show");
				Assert.Contains("window GameCompleteAttackMenu\n  titleLabel: BOB'S\n MINE LOOTED!", won);
				Assert.Contains("mineGoldLabel: 100", won);
				Assert.Contains("trophyChangedLabel: +10", won);
				Assert.DoesNotContain("! Exception", output);
			}
			// Bob's mine is looted, his report holds what alice's client sent; the trophies (and those for clearing her scouts) are alice's.
			Assert.True((bool)bob.Part("st")["mS"]["a"]["iL"]);
			// Single also checks that this attack left bob exactly one report.
			var report = server.defensiveReports["bob"].Single();
			Assert.Equal(1, (int)report["wL"]);
			Assert.Equal("alice", (string)report["at"]);
			Assert.Equal(100, (int)report["gL"]);
			Assert.Equal(400, (int)report["dR"]["i"][0]["it"]);
			Assert.Equal(20, (int)alice.Part("st")["aR"]["tr"]);
			using (var run = LogIn(server, "bob")) {
				string output = run.Finish("tap okButton", "tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap okButton", "tap button1",
					"tap myDefenceIconPrefab(Clone)/logButton", "wait 1", "show");
				Assert.Contains("lootedItemPrefab(Clone)/titleLabel: ALICE LOOTED YOUR MINE!", Last(output, "show"));
			}
		}
	}

	// The defender's walls and tower stand at the mine's entry, where the defence editor drops them: the hero meets them in its entry walk.
	// The scouted walls differ in level, so the info shows no level for them; the finished attack is tracked once.
	[Fact]
	public void AnAttackOnADefenceAtTheEntryIsFoughtAndWon() {
		using (var server = NewServer()) {
			Player(server, "alice");
			var bob = Player(server, "bob");
			// Two LogWalls at levels 0 and 1 plus one ForestTower: the two walls give an amount of
			// 2 in the info, and their differing levels leave out the level label.
			bob.defences["a"]["d"]["p"] = JArray.Parse(@"[{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""LogWall"",""l"":0,""p"":{""x"":-2,""y"":-1,""z"":3}},
				{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""LogWall"",""l"":1,""p"":{""x"":-3,""y"":0,""z"":3}},
				{""__type"":""Freezer\\data\\defence\\ForestTowerPlaceableDef"",""t"":""ForestTower"",""l"":0,""p"":{""x"":-1,""y"":-2,""z"":3}}]");
			((JArray)server.settings["tracking"]).Add(JObject.Parse("{name:'PvPReport3',campaignID:7,interactionID:40}"));
			server.codex["cDe"]["placeables"].First(p => (string)p["t"] == "LogWall")["sIP"] = true;
			using (var run = LogIn(server, "alice")) {
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1",
					"tap playerDefenceIconPrefab(Clone)/inputElement", "wait 1", "show info", "tap attackButton", "wait 15", "tap GoldMine", "wait 120", "show");
				string info = Last(output, "show info");
				Assert.Contains("placeableSlots/Container/itemPrefab(Clone)/amountLabel: 2", info);
				Assert.DoesNotContain("placeableSlots/Container/itemPrefab(Clone)/levelLabel", info);
				Assert.Contains("window GameCompleteAttackMenu\n  titleLabel: BOB'S\n MINE LOOTED!", Last(output, "show"));
			}
			Assert.Equal(1, (int)server.defensiveReports["bob"].Single()["wL"]);
			// Single fails on a second matching hit, so this proves the finished attack was
			// tracked once.
			Assert.Single(server.hits, h => h.host == "tracking.example" && h.form["in"] == "40");
		}
	}

	// Each placeable of a defence drops an Arclite Shard (the wall stands past the hero's way in); those won go to the attacker's alliance.
	[Fact]
	public void AWonAttackOnADefenceBringsTheAttackersAllianceItsShards() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			// alice owns the guild at rank 3, and her st part names it in aId, linking her to it.
			server.guilds["Oak Guard"] = new Guild { name = "Oak Guard", owner = "alice", memberLimit = 20 };
			server.guilds["Oak Guard"].ranks["alice"] = 3;
			alice.Part("st")["aId"] = "Oak Guard";
			((JArray)bob.defences["a"]["d"]["p"]).Add(JObject.Parse(@"{""__type"":""Freezer\\data\\defence\\PlaceableDef"",""t"":""LogWall"",""l"":0,""p"":{""x"":-2,""y"":-4,""z"":6}}"));
			using (var run = LogIn(server, "alice")) {
				string won = Last(run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1",
					"tap playerDefenceIconPrefab(Clone)/inputElement", "wait 1", "tap attackButton", "wait 15", "tap LogWall", "wait 30", "tap GoldMine", "wait 60", "show"), "show");
				Assert.Contains("MINE LOOTED!", won);
				Assert.Contains("itemSlots/Container/itemPrefab(Clone)/resourceAmountLabel: 1", won);
			}
			// One wall gives one shard in the guild's count.
			Assert.Equal(1, server.guilds["Oak Guard"].shards);
		}
	}

	[Fact]
	public void WithNobodyToScoutTheGameSaysSoAndWithoutTheGoldItAsksForIt() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice", xp: 300);
			using (var run = LogIn(server, "alice")) {
				// WaitFor holds the test until the "nobody" dump is in the output, so the gold
				// change below happens after it.
				run.Do("tap button2", "tap okButton", "tap button1", "tap okButton", "tap closeButton", "tap regionA/inputElement", "wait 3", "show nobody");
				Assert.Contains("bodyLabel: NO OTHER PLAYERS WERE FOUND. TRY AGAIN SOON", run.WaitFor("> show nobody"));
				// Meanwhile the gold is spent elsewhere; the next ping brings the server's resources.
				alice.gold = 2;
				// The wait 35 lets a ping bring the 2 gold to the client before scoutButton is
				// tapped.
				string gold = Last(run.Finish("tap button1", "tap button1", "wait 35", "tap scoutButton", "wait 2", "show"), "show");
				Assert.Contains("window NotEnoughGoldMenu", gold);
				Assert.Contains("descriptionLabel: You can use Skylithium Crystal to scout for other players", gold);
				Assert.Contains("goldAmount/mainLabel: 8", gold);
			}
			// The refused scout spent none of the 2 gold.
			Assert.Equal(2, server.users["alice"].gold);
		}
	}

	[Fact]
	public void ADefenderSeesTheNewReportCollectsWhatItGivesAndArchivesIt() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			Player(server, "bob");
			Attacked(server, alice, "bob", true);
			using (var run = LogIn(server, "alice")) {
				// The first collectButton opens the report's collect window and the second
				// collects, the same order the selling test follows; the archive then removes the
				// report.
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1", "tap button1",
					"tap myDefenceIconPrefab(Clone)/logButton", "wait 1", "show list", "tap lootedItemPrefab(Clone)/inputElement", "show attacker", "tap closeButton",
					"tap collectButton", "tap collectButton", "wait 2", "show collected", "tap reportButton", "tap archiveButton", "wait 2", "show archived");
				string list = Last(output, "show list");
				Assert.Contains("lootedItemPrefab(Clone)/titleLabel: BOB LOOTED YOUR MINE!", list);
				Assert.Contains("lootedItemPrefab(Clone)/perLabel: 40%", list);
				Assert.Contains("lootedItemPrefab(Clone)/collectButton", list);
				Assert.Contains("window UserProfileMenu\n  titleLabel: bob", Last(output, "show attacker"));
				Assert.DoesNotContain("lootedItemPrefab(Clone)/collectButton", Last(output, "show collected"));
				Assert.DoesNotContain("lootedItemPrefab", Last(output, "show archived"));
				Assert.DoesNotContain("! Exception", output);
			}
			// The dagger reached alice's inventory; the report was seen, collected, then archived.
			Assert.Contains(alice.Part("in")["i"], i => (int)i["it"] == 400);
			// Archiving empties alice's list on the server.
			Assert.Empty(server.defensiveReports["alice"]);
		}
	}

	// An item sold from the report's collect window is not collected as well.
	[Fact]
	public void AnItemSoldFromTheReportIsNotCollectedToo() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			Player(server, "bob");
			Attacked(server, alice, "bob", true);
			using (var run = LogIn(server, "alice")) {
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1", "tap button1",
					"tap myDefenceIconPrefab(Clone)/logButton", "wait 1", "tap collectButton", "tap itemPrefab(Clone)/inputElement", "tap sellLowButton", "wait 1", "show",
					"tap collectButton", "wait 2");
				// The report's one dagger sells for 5 gold.
				Assert.Contains("notice: SOLD 1 DAGGER FOR 5 GOLD", output);
			}
			// Collecting after the sale does not also put item 400 into the inventory.
			Assert.DoesNotContain(alice.Part("in")["i"], i => (int)i["it"] == 400);
		}
	}

	// The client fetches only the reports past the sequence number it has, and keeps the others between runs.
	[Fact]
	public void OnlyReportsPastTheKnownSequenceAreFetched() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			Attacked(server, alice, "bob", true);
			// The temp prefs directory is shared by both runs; the first run only logs in and lets
			// report r1 arrive.
			string prefs = System.IO.Directory.CreateTempSubdirectory("prefs").FullName;
			using (var run = LogIn(server, "alice", prefs)) run.Finish("tap okButton", "tap okButton", "wait 2");
			// The stored attacker is renamed to carol after the first run, so any refetch of r1
			// would show CAROL.
			server.defensiveReports["alice"][0]["aR"]["u"] = "carol";
			// A second report, sequence 2 and not looted, lies past what the client already knows.
			Attacked(server, alice, "dave", false);
			// The second run reuses the prefs and is given no login taps.
			using (var run = new GameRun(prefs, "http://127.0.0.1:" + server.port)) {
				string output = run.Finish("wait 3", "tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1", "tap button1",
					"tap myDefenceIconPrefab(Clone)/logButton", "wait 1", "show");
				string list = Last(output, "show");
				// dave's report has wL 0, so it shows as a defeat.
				Assert.Contains("defeatedItemPrefab(Clone)/titleLabel: DAVE WAS DEFEATED!", list);
				Assert.Contains("lootedItemPrefab(Clone)/titleLabel: BOB LOOTED YOUR MINE!", list);
				Assert.DoesNotContain("CAROL", list);
			}
		}
	}

	// Raided while away: the camps fight at once, each troop that falls is replaced, until one side has none left.
	[Fact]
	public void ARaidOnAnAwayPlayersCampIsFoughtToTheEndAndReported() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			using (var run = LogIn(server, "alice")) {
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1",
					"tap playerDefenceIconPrefab(Clone)/inputElement", "wait 1", "tap usernameButton", "wait 2", "tap raidVillageButton", "wait 3",
					"tap raidButton", "wait 5", "show fight", "wait 30", "show end", "tap mapButton", "wait 5", "show map");
				Assert.Contains("GameSceneManager/campRaidUI/retreatButton", Last(output, "show fight"));
				string end = Last(output, "show end");
				Assert.Contains("window UserRaidCompleteMenu", end);
				Assert.Contains("attackerLabel: alice\n  defenderLabel: bob", end);
				Assert.Contains("scene: Map", Last(output, "show map"));
				Assert.DoesNotContain("! Exception", output);
			}
			// Exactly one raid exists, the one started above.
			var raid = server.raids.Values.Single();
			Assert.Equal("Completed", (string)raid["fT"]);
			// The side that lost all its troops lost the raid.
			Assert.Equal((bool)raid["wR"] ? 2 : ((JArray)raid["dTK"]).Count, ((JArray)raid["dTK"]).Count);
			Assert.Equal((bool)raid["wR"] ? ((JArray)raid["aTK"]).Count : 2, ((JArray)raid["aTK"]).Count);
			// Bob's camp, the second building in his village list, keeps 2 minus the troops he
			// lost.
			Assert.Equal(2 - ((JArray)raid["dTK"]).Count, ((JArray)bob.Part("vi")["b"][1]["heldIndTroops"]).Count);
			// Same checks that bob's stored camp report is the very raid object, not a copy.
			Assert.Same(raid, server.campRaidReports["bob"].Single());
			using (var run = LogIn(server, "bob")) {
				string list = Last(run.Finish("tap okButton", "tap okButton", "tap myVillageMapIcon/logsButton", "wait 1", "show"), "show");
				Assert.Contains((bool)raid["wR"] ? "titleLabel: ALICE RAIDED YOUR VILLAGE!" : "titleLabel: ALICE FAILED TO RAID YOUR VILLAGE!", list);
			}
		}
	}

	[Fact]
	public void ARaidOnAPlayerWhoIsOnlineWaitsForThemAndCanBeCancelled() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			Attacked(server, alice, "bob", true);
			// A current lastUpdate makes bob count as online, so the raid waits for him.
			bob.lastUpdate = DateTime.UtcNow;
			using (var run = LogIn(server, "alice")) {
				string output = run.Finish("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1", "tap button1",
					"tap myDefenceIconPrefab(Clone)/logButton", "wait 1", "tap lootedItemPrefab(Clone)/inputElement", "tap raidVillageButton", "wait 3", "show camp",
					"tap raidButton", "wait 3", "show waiting", "tap cancelButton", "wait 2", "show cancelled");
				string camp = Last(output, "show camp");
				// Bob's camp offers 20 gold and lists the troop Bo.
				Assert.Contains("window UserRaidCampMenu\n  goldToLoot/mainLabel: 20\n  titleLabel: bob", camp);
				Assert.Contains("itemContainer/itemPrefab(Clone)/titleLabel: BO", camp);
				Assert.Contains("titleLabel: Troops are travelling to bob.", Last(output, "show waiting"));
				Assert.DoesNotContain("UserRaidCampWaitingMenu", Last(output, "show cancelled"));
				Assert.DoesNotContain("! Exception", output);
			}
			var raid = server.raids.Values.Single();
			// Cancelling ends the raid as WaitCancelled and sets bob's raid state back to open.
			Assert.Equal("WaitCancelled", (string)raid["fT"]);
			Assert.Equal("open", (string)bob.Part("st")["rS"]);
		}
	}

	// A request as the client sends it, signed with the user's key.
	static JObject Send(GameServer server, User user, string cmd, params string[] fields) {
		// userKey is the MD5 of the user's key, the username and the command joined together.
		// fields are name-value pairs, so an odd count runs past the array.
		var form = new Dictionary<string, string> { ["cmd"] = cmd, ["username"] = user.username, ["userKey"] = GameServer.Md5(user.userKey + user.username + cmd) };
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		// The request goes straight to the server's API, with no client involved.
		return server.Api(form);
	}

	// The client sends the raid's end again while an answer is late: the raid ends once.
	[Fact]
	public void ARaidCompletedTwiceEndsOnce() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			// bob is away, with lastUpdate an hour back, so the raid starts InProgress at once.
			var raid = (JObject)Send(server, alice, "game.attackUserVillage", "u", "bob", "aL", "1")["report"];
			Assert.Equal("InProgress", (string)raid["s"]);
			Assert.Equal("underAttack", (string)bob.Part("st")["rS"]);
			// The same fields are sent twice: alice won (wR 1) and killed troop id 1.
			var killed = new[] { "rId", (string)raid["_id"], "wR", "1", "iR", "0", "aTK", @"{""aTK"":[]}", "dTK", @"{""dTK"":[{""uT"":""Soldier"",""id"":1,""l"":0}]}" };
			var first = Send(server, alice, "game.completeVillageAttack", killed);
			var again = Send(server, alice, "game.completeVillageAttack", killed);
			// The second call returns the same cRR as the first.
			Assert.Equal(first["cRR"].ToString(), again["cRR"].ToString());
			Assert.Equal(20, (int)first["cRR"]["gL"]);
			// 100 less 20 looted shows the loot was taken once, and only troop 2 remaining shows
			// troop 1 was removed once.
			Assert.Equal(80, bob.gold);
			Assert.Equal(new[] { 2 }, bob.Part("vi")["b"][1]["heldIndTroops"].Select(t => (int)t["id"]));
			// Bob's ping carries the raid report with s 1.
			Assert.Equal(1, (int)Send(server, bob, "guest.ping")["user"]["cRR"]["s"]);
			Assert.Equal("open", (string)bob.Part("st")["rS"]);
		}
	}

	// Raided while playing: the defender's client is held until the raid ends, then fetches its report.
	[Fact]
	public void ADefenderWhoIsPlayingIsHeldDuringTheRaidAndThenSeesItsReport() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			using (var run = LogIn(server, "bob")) {
				// WaitFor holds the test until "show playing" is echoed, so the raid starts while
				// bob's client is on the map.
				run.Do("tap okButton", "tap okButton", "tap regionA/inputElement", "wait 3", "tap button1", "show playing");
				run.WaitFor("> show playing");
				var raid = (JObject)Send(server, alice, "game.attackUserVillage", "u", "bob", "aL", "1")["report"];
				Assert.Equal("PendingDefender", (string)raid["s"]);
				// The wait 35 keeps bob's client running while the raid is pending; checkPending
				// then turns the raid InProgress.
				run.Do("wait 35", "show held");
				run.WaitFor("> show held");
				Assert.Equal("InProgress", (string)Send(server, alice, "game.checkPendingAttackUserVillage", "id", (string)raid["_id"])["report"]["s"]);
				Send(server, alice, "game.completeVillageAttack", "rId", (string)raid["_id"], "wR", "1", "iR", "0", "aTK", @"{""aTK"":[]}", "dTK", @"{""dTK"":[]}");
				// The wait 10 lets bob's client pick up the end of the raid before the logs open.
				string output = run.Finish("wait 10", "tap myVillageMapIcon/logsButton", "wait 1", "show");
				string held = Last(output, "show held");
				// Only the text before "> wait 10" is checked, because Last runs to the end of
				// output.
				Assert.Contains("window UserRaidCampUnderAttackMenu", held.Substring(0, held.IndexOf("> wait 10")));
				string list = Last(output, "show");
				Assert.Contains("lootedItemPrefab(Clone)/titleLabel: ALICE RAIDED YOUR VILLAGE!", list);
				// Bob lost 20 gold, the same loot as in the completed-twice test.
				Assert.Contains("lootedItemPrefab(Clone)/goldLabel: -20", list);
				Assert.DoesNotContain("! Exception", output);
			}
		}
	}

	// An attack holds the mine against others until it ends; one that fails leaves the mine as it was.
	[Fact]
	public void AFailedAttackLeavesTheMineAndReportsTheDefeat() {
		using (var server = NewServer()) {
			var alice = Player(server, "alice");
			var bob = Player(server, "bob");
			var carol = Player(server, "carol");
			// alice starts an attack on bob's mine a, and the returned reportId is used to
			// complete it below.
			string id = (string)Send(server, alice, "game.startPvPAttack", "uid", "bob", "r", "a", "iR", "0", "aL", "1")["reportId"];
			// A second attacker on the same mine gets error 601 while alice's attack is open.
			Assert.Equal(601, (int)Send(server, carol, "game.startPvPAttack", "uid", "bob", "r", "a")["error"]["code"]);
			// carol's scout of region a lists only alice, so bob is left out while his mine is
			// held.
			Assert.Equal(new[] { "alice" }, Send(server, carol, "game.fetchDefencesToAttack", "region", "a", "amount", "3", "prev", "[]")["users"].Select(u => (string)u));
			// p, iL, gL and sDL are all 0 and dI is empty: the attack failed.
			var answer = Send(server, alice, "game.completeAttack", "rId", id, "p", "0", "iL", "0", "gL", "0", "sDL", "0", "dI", @"{""dI"":[]}");
			Assert.Equal(0, (int)answer["aR"]["wL"]);
			Assert.Null(answer["cS_g"]);
			// The mine stays unlooted and Active with at at 1, and alice gets no trophies.
			var mine = bob.Part("st")["mS"]["a"];
			Assert.False((bool)mine["iL"]);
			Assert.Equal("Active", (string)mine["s"]);
			Assert.Equal(1, (int)mine["at"]);
			Assert.Equal(0, (int)alice.Part("st")["aR"]["tr"]);
			// Bob's ping brings the defeat report with s 1.
			Assert.Equal(1, (int)Send(server, bob, "guest.ping")["user"]["dAR"]["s"]);
			// Once alice's attack has ended carol may start one, and bob's 100 gold is still
			// offered.
			Assert.Equal(100, (int)Send(server, carol, "game.startPvPAttack", "uid", "bob", "r", "a")["def"]["_lG"]);
		}
	}
}
