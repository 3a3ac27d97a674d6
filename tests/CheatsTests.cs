using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using UnityEngine;
using Xunit;

// The cheat menus, and the village, section and hex grid editors.
public class CheatsTests {
	// A server as the start runs it: with the creators its data marks.
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		// Without LoadCreators there is no "maker" user, and every test here reads
		// server.users["maker"] straight from the server.
		return new GameServer(port).LoadCreators().Start();
	}

	// A player logs in through Options and Login (the creator "maker" with the password "maker"), then closes what pops up.
	static GameRun LogIn(GameServer server, string name, params string[] closing) {
		var run = new GameRun(server: "http://127.0.0.1:" + server.port);
		// The password comes from the server's own user, so it matches whatever the creators' data
		// set.
		run.Do("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText " + name, "type passwordText " + server.users[name].password, "tap confirmButton", "wait 5");
		// Each closing command is one tap, sent after the login wait in the order given.
		return run.Do(closing);
	}

	/// <summary>
	/// Every code goes through the gift code tab; the wait lets the server's answer arrive before
	/// the next command is typed.
	/// </summary>
	static GameRun Redeem(GameRun run, string code) {
		return run.Do("tap merchantsButton", "tap giftCodeTab/inputElement", "type nameText " + code, "tap redeemButton", "wait 3");
	}

	// What the last such command printed, up to the next command.
	static string Last(string output, string command) {
		// A command that was never typed makes LastIndexOf give -1 and Substring throw, so each
		// Last must name a command the run sent.
		string from = output.Substring(output.LastIndexOf("> " + command));
		// Every typed command echoes as "> command" on a line of its own; with no later command,
		// the slice runs to the end.
		int end = from.IndexOf("\n> ");
		return end < 0 ? from : from.Substring(0, end);
	}

	// A command as the user's client sends it, with the extra form fields given.
	static JObject Call(GameServer server, User user, string cmd, string field = "", string value = "") {
		// The key is the MD5 of userKey, username and cmd together, as the client signs it. With
		// no field given, a field with an empty name and value goes along.
		return server.Api(new Dictionary<string, string> { ["cmd"] = cmd, [field] = value, ["username"] = user.username, ["userKey"] = GameServer.Md5(user.userKey + user.username + cmd) });
	}

	[Fact]
	public void ACreatorRedeemsTheCheatCodesAndPicksAHeroLoadout() {
		using (var server = NewServer()) {
			// Taken before the run and read after it, to see what the run left on the server.
			var maker = server.users["maker"];
			server.users["rival"] = new User { username = "rival", password = "x" };
			// The rival's mine "b", at l 2 with no placeables or sections, is what the quickfindb
			// search finds.
			server.users["rival"].defences["b"] = new JObject { ["sId"] = 1, ["r"] = "b", ["l"] = 2, ["d"] = new JObject { ["p"] = new JArray(), ["s"] = new JArray() } };
			using (var run = LogIn(server, "maker", "tap button2")) {
				Redeem(run, "money").Do("show money", "tap goldButton", "tap crystalButton", "tap xpButton", "tap closeButton");
				Redeem(run, "stuff").Do("tap weaponRightButton", "tap weaponInfoButton", "tap armourLeftButton", "tap armourInfoButton", "show stuff", "tap closeButton");
				// The long wait at the end gives the interval time to send the run's changes
				// before quit, which the server-side asserts below need.
				Redeem(run, "quickfindb").Do("type usernameText nobody", "tap searchButton", "wait 3", "tap button1", "show missed", "type usernameText rival", "tap searchButton", "wait 3", "show found", "tap attackButton", "wait 3", "show loadout",
					"tap levelRightButton", "show level2", "tap okButton", "show picked", "wait 35");
				string output = run.Finish();
				Assert.Contains("window CheatMenu", Last(output, "show money"));
				Assert.Contains("weaponInfoLabel: RUSTY SWORD\n  armourInfoLabel: IRON HELM", Last(output, "show stuff"));
				// A name the server does not know can be searched again.
				Assert.Contains("searchButton", Last(output, "show missed"));
				Assert.Contains("usernameLabel: rival", Last(output, "show found"));
				// The loadout opens on level 1; one tap right gives level 2, with another helmet.
				Assert.Contains("levelInfoLabel: Level 1\n  weaponInfoLabel: IRON SWORD\n  helmetInfoLabel: LEATHER CAP", Last(output, "show loadout"));
				Assert.Contains("levelInfoLabel: Level 2\n  weaponInfoLabel: IRON SWORD\n  helmetInfoLabel: IRON HELM", Last(output, "show level2"));
				Assert.DoesNotContain("window CheatLoadoutMenu", Last(output, "show picked"));
				// The loadout picked at level 2 is kept in the prefs as 1, one step right of the
				// first.
				Assert.Equal(1, (int)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(run.prefs, "prefs.json")))["chLoId"]);
				Assert.DoesNotContain("! Exception", output);
			}
			// These are the money cheat and its three buttons, as the server holds them after the
			// run.
			Assert.Equal(300, maker.gold);
			Assert.Equal(105, maker.crystal);
			Assert.Equal(200, maker.xp);
			// "in" is the inventory part; the stuff cheat's two picks are in it.
			var items = maker.Part("in")["i"].Select(i => (int)i["it"]).ToList();
			Assert.Contains(401, items);
			Assert.Contains(302, items);
		}
	}

	// The gate is the server's: a plain player (the creator's data, without the mark) has the cheat codes
	// and the loadout heroes refused; a creator may use a cheat code again, a gift code only once.
	[Fact]
	public void OnlyTheCreatorsTheServerMarksGetTheCheats() {
		using (var server = NewServer()) {
			// This is the first creator in creators.json. The plain user gets all its data but not
			// the creator mark, so the mark alone decides.
			var creator = (JObject)JArray.Parse(System.IO.File.ReadAllText(GameServer.DataFile("creators.json")))[0];
			var plain = new User { username = "plain", password = "secret" };
			GameServer.TakeFullData(plain, (JObject)creator["data"]);
			server.users["plain"] = plain;
			using (var run = LogIn(server, "plain", "tap button2")) {
				// Finish("show") makes "show" the last command, which is what Last finds.
				string output = Redeem(run, "money").Finish("show");
				Assert.Contains("window MarketMenu\n  giftCodePanel/messageLabel: THAT CODE IS NOT VALID", Last(output, "show"));
				Assert.DoesNotContain("CheatMenu", output);
			}
			// The server itself refuses the loadout heroes; no client menu is involved in this
			// check.
			Assert.Equal(GameServer.NotCreator, (int)Call(server, plain, "game.getMaxHeroes")["error"]["code"]);
			var maker = server.users["maker"];
			// The code goes in the form field "c".
			Func<User, string, JObject> redeem = (u, c) => Call(server, u, "game.redeemMerchantCode", "c", c);
			Assert.Equal("_money_", (string)redeem(maker, "money")["m"]);
			// The same cheat code twice: both answers carry "_money_".
			Assert.Equal("_money_", (string)redeem(maker, "money")["m"]);
			Assert.Null(redeem(maker, "welcome")["error"]);
			// The gift code's second use is refused with CodeUsed.
			Assert.Equal(GameServer.CodeUsed, (int)redeem(maker, "welcome")["error"]["code"]);
			// Three of the creator's loadout heroes carry item 302.
			Assert.Equal(3, Call(server, maker, "game.getMaxHeroes")["heroes"].Count(h => (int)h["he"]["it"] == 302));
		}
	}

	// The village editor: the creator's headquarters, on the village's hex grid.
	[Fact]
	public void TheVillageEditorTurnsAndZoomsTheViewAndSelectsMovesAndRotatesABuilding() {
		using (var server = NewServer())
		using (var run = LogIn(server, "maker", "tap button2")) {
			// "tap headquarters 1,-1,0" sends the selected building to that hex; the right turn
			// comes before the move and goes with it.
			string output = run.Finish("tap myVillageMapIcon/editButton", "wait 3", "show start", "tap viewRotateLeftButton", "tap zoomInButton", "show view",
				"tap headquarters", "show selected", "tap itemRotateRightButton/inputElement", "tap headquarters 1,-1,0", "show moved",
				"tap itemRotateLeftButton/inputElement", "tap itemRotateLeftButton/inputElement", "show end", "tap buildingSpecialButton/inputElement", "show special");
			// This is the starting view; the later "show view" only checks that it is gone.
			Assert.Contains("view: at 0.0,22.0,-16.0 facing 0.0,-0.8,0.6\n  placeables: VillageSceneManager/headquarters at hex 0,0,0 turned 0", Last(output, "show start"));
			// The turn buttons appear only once a building is selected.
			Assert.DoesNotContain("itemRotateRightButton", Last(output, "show start"));
			Assert.DoesNotContain("view: at 0.0,22.0,-16.0", Last(output, "show view"));
			Assert.Contains("buildingInfo/buildingButtonsHolder/itemRotateRightButton/inputElement", Last(output, "show selected"));
			// One right turn of 60 from 0. The two left turns below take it to -60, shown as 300.
			Assert.Contains("headquarters at hex 1,-1,0 turned 60", Last(output, "show moved"));
			// Turned back twice, it wraps round to 300.
			Assert.Contains("headquarters at hex 1,-1,0 turned 300", Last(output, "show end"));
			Assert.Contains("window VillageHeadquartersMenu", Last(output, "show special"));
			// "! " catches every marked stderr line, a wider check than Finish's.
			Assert.DoesNotContain("! ", output);
		}
	}

	// The defence editor: the creator's mine, a Forest Tower on it; what the editor leaves reaches the server.
	[Fact]
	public void TheDefenceEditorSelectsRotatesDuplicatesAndDeletesATower() {
		using (var server = NewServer()) {
			using (var run = LogIn(server, "maker", "tap button2")) {
				// This is the mine of region a, reached through its edit button on the map.
				string output = run.Finish("tap regionA/mineLocation/myDefenceIconPrefab(Clone)/editButton", "wait 5", "show start", "tap ForestTower",
					"tap rotateRightButton", "tap duplicateButton", "wait 1", "show two", "tap deleteButton", "show ask", "tap button1", "show kept",
					"tap deleteButton", "tap button2", "wait 1", "show deleted", "tap viewRotateLeftButton", "tap zoomInButton", "show view", "tap closeButton", "wait 5", "show map", "wait 35");
				// Nothing is selected at the start, so there is no rotate button.
				Assert.DoesNotContain("placeableInfo/rotateRightButton", Last(output, "show start"));
				Assert.Contains("placeables: ForestTower(Clone)/ForestTower at hex -3,2,1 turned 0", Last(output, "show start"));
				Assert.Contains("placeableInfo/rotateRightButton", Last(output, "show two"));
				// The copy stands at -1,-2,3 unturned and is listed first; the original keeps its
				// 60 turn.
				Assert.Contains("placeables: ForestTower(Clone)/ForestTower at hex -1,-2,3 turned 0, ForestTower(Clone)/ForestTower at hex -3,2,1 turned 60", Last(output, "show two"));
				// button1 is NO and keeps the tower; button2 is YES.
				Assert.Contains("window AlertMenu\n  bodyLabel: Delete Forest Tower?\n  button1Label: NO\n  button2Label: YES", Last(output, "show ask"));
				Assert.Contains("hex -1,-2,3 turned 0, ", Last(output, "show kept"));
				Assert.Contains("placeables: ForestTower(Clone)/ForestTower at hex -3,2,1 turned 60", Last(output, "show deleted"));
				// The delete took the selected copy, not the original.
				Assert.DoesNotContain("hex -1,-2,3", Last(output, "show deleted"));
				Assert.DoesNotContain("view: at 0.0,15.5,-17.0", Last(output, "show view"));
				Assert.Contains("scene: Map", Last(output, "show map"));
				Assert.DoesNotContain("! ", output);
			}
			// Read after the run has ended: the server's mine a as the editor and the interval
			// left it.
			var placed = (JArray)server.users["maker"].defences["a"]["d"]["p"];
			// Single also proves that only one tower reached the server.
			Assert.Equal(60, (int)placed.Single()["r"]);
			// Its sections as the client reads them: a start and the region's end (the gold mine others attack).
			Assert.Equal(new[] { "Start", "End_RA" }, server.users["maker"].defences["a"]["d"]["s"].Select(s => (string)s["_id"]));
		}
	}

	/// <summary>
	/// Place sets positionFlags from outside, so it goes through Flags.
	/// </summary>
	class Piece : HexEntity {
		public void Flags(int flags) { positionFlags = flags; }
	}

	// A piece standing on hex x,y,z (walkable ground only), also covering the offsets from it.
	static Piece Place(SuperHexGrid grid, int x, int y, int z, params HexVector[] offsets) {
		var piece = new GameObject("piece").AddComponent<Piece>();
		piece.targetObject = piece.gameObject;
		piece.baseOffsets = offsets.ToList();
		// Flag 1 fits every hex but 2,0,-2, which is built with 0 and refused below.
		piece.Flags(1);
		piece.Init(new HexEntityDef { position = new HexVector(x, y, z) });
		// Everything is set before the grid takes the piece.
		grid.AddHexEntity(piece);
		return piece;
	}

	// What the editors rest on: a hex holds one entity; moves and turns that would leave the grid, stand on
	// another's hex or on ground the entity may not take are refused and change nothing; a move frees the old hexes.
	[Fact]
	public void TheHexGridKeepsOneEntityPerHex() {
		var go = new GameObject("grid");
		go.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		go.AddComponent<MeshFilter>();
		var hexes = new List<HexVector>();
		// These are cube coordinates with y = -x - z and |x+z| ≤ 2, giving the 19 hexes of radius
		// 2. Only 2,0,-2 gets 0 in the last slot.
		for (int x = -2; x <= 2; x++) for (int z = -2; z <= 2; z++) if (Math.Abs(x + z) <= 2) hexes.Add(new HexVector(x, -x - z, z, 1, x == 2 && z == -2 ? 0 : 1));
		var section = go.AddComponent<HexGrid>();
		section.InitWithHexVectors(hexes);
		var grid = new SuperHexGrid();
		grid.AddHexes(section.GetHexes());
		// The grid is finalised before any entity is added or any hex is looked up.
		grid.FinaliseHexes();
		// Moves take world positions, so targets are given as the hex's globalLoc.
		Func<int, int, int, Vector3> at = (x, y, z) => grid.GetHexAtHexVector(new HexVector(x, y, z)).globalLoc;

		// It covers 0,0,0 and, through its offset, 1,-1,0.
		var wide = Place(grid, 0, 0, 0, new HexVector(1, -1, 0));
		var small = Place(grid, -1, 1, 0);
		Assert.Equal(wide.uid, grid.GetHexAtHexVector(new HexVector(1, -1, 0)).ownership);
		// 1,-1,0 belongs to the wide piece.
		Assert.False(grid.MoveHexEntity(small, at(1, -1, 0)));
		// The hex built with 0 is ground this piece may not take.
		Assert.False(grid.MoveHexEntity(small, at(2, 0, -2)));
		// A point 40 units off 0,0,0 lies off the grid.
		Assert.False(grid.MoveHexEntity(small, at(0, 0, 0) + new Vector3(40f, 0f, 0f)));
		// After three refusals, the piece has not moved.
		Assert.True(new HexVector(-1, 1, 0) == small.hexPosition);
		// An offset of 9,-9,0 takes x to at least 7 from any hex, past the grid, so no hex fits
		// and the result is null.
		Assert.Null(grid.FindNearestHex(new HexVector(-2, 2, 0), new List<HexVector> { new HexVector(9, -9, 0) }));
		// 0,0,0 belongs to the wide piece, yet the hex found nearest to it has an empty region.
		Assert.True(grid.IsRegionEmpty(grid.FindNearestHex(new HexVector(0, 0, 0)).pos, new List<HexVector>()));

		// Turned half round, the wide one's second hex would land on the small one's: refused; a sixth is free.
		Assert.False(grid.CanRotateHexEntity(wide, 3));
		// Half round, 1,-1,0 becomes -1,1,0, the small piece's hex. RotateHexEntity checks for
		// itself, so the refused turn leaves hexRotation at 0.
		grid.RotateHexEntity(wide, 3);
		Assert.Equal(0, wide.hexRotation);
		Assert.True(grid.CanRotateHexEntity(wide, 1));

		// Now on 0,-1,1 and, with the offset, 1,-2,1: both free and on the grid.
		Assert.True(grid.MoveHexEntity(wide, at(0, -1, 1)));
		// A hex the move left goes back to ownership 0.
		Assert.Equal(0, grid.GetHexAtHexVector(new HexVector(0, 0, 0)).ownership);
		Assert.True(grid.MoveHexEntity(small, at(0, 0, 0)));
		Assert.Equal(small.uid, grid.GetHexAtHexVector(new HexVector(0, 0, 0)).ownership);
	}
}
