/*
 * Runs each test against its own GameServer on a free local port. GameRun clients log in as seeded
 * players and replay scripted screen commands ("tap", "type", "wait", "show"). The tests then
 * assert on the captured screen text and on the server's in-memory users, guilds, mailboxes,
 * reports and codex. Player seeds a full save through TakeFullData, Alliance wires existing users
 * into a guild directly, and Play wraps LogIn and Finish. Watch, Seen and Steps build command
 * scripts and slice their output. State persists across the successive Play calls inside one test,
 * so their order matters, but the using block disposes the server before the next test.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using Xunit;

// Alliances, chat, mail, leaderboards and profiles: several players, one server.
public class SocialTests {
	/// <summary>
	/// Asks for a free port first and starts a server on it, so tests never share a server. The
	/// caller's using block disposes it.
	/// </summary>
	static GameServer NewServer() {
		int port = GameServer.FreePort();
		return new GameServer(port).Start();
	}

	// A returning player: a village with its Headquarters and a Training Camp with one troop, mine "a",
	// a helmet and sword equipped, a spare Iron Sword, two Health Potions and a Holmwood Sap; who can log in.
	static User Player(GameServer server, string name, int trophies = 0, int xp = 0, string email = "") {
		// The password is always "secret", which LogIn and the manual login in the mail-sequence
		// test depend on.
		var user = new User { username = name, password = "secret", email = email, dateAdded = DateTime.UtcNow, lastUpdate = DateTime.UtcNow };
		// The numbers are spliced into the JSON text. The village aR is trophies + 5, so Birch
		// with 200 becomes 205, the army rating on the boards. The stats aR.tr is trophies and
		// aR.a is trophies / 10 by integer division, so 300 gives 30 and 35 gives 3. lXP is 1
		// below 100 xp and 2 from 100 on. The five inventory slots hold items 300, 401, 402, 650
		// (two of them) and 600. Later the hero's weaponId becomes 2 once the item in slot 2 is
		// equipped.
		GameServer.TakeFullData(user, JObject.Parse(@"{
			""village"": {""sId"": 1, ""aR"": " + (trophies + 5) + @", ""b"": [{""__type"": ""Freezer\\data\\village\\VillageBuildingDef"", ""id"": 0, ""l"": 0, ""lNL"": 0},
				{""__type"": ""Freezer\\data\\village\\TrainingCampDef"", ""id"": 3, ""l"": 0, ""lNL"": 0, ""heldIndTroops"": [{""__type"": ""Freezer\\data\\units\\UnitIndDef"", ""uT"": ""Soldier"", ""id"": 7, ""n"": ""Rolf"", ""l"": 1}]}]},
			""inventory"": {""sId"": 1, ""i"": [{""in"": 0, ""it"": 300, ""a"": 1}, {""in"": 1, ""it"": 401, ""a"": 1}, {""in"": 2, ""it"": 402, ""a"": 1}, {""in"": 3, ""it"": 650, ""a"": 2}, {""in"": 4, ""it"": 600, ""a"": 1}]},
			""missions"": {""sId"": 1, ""mC"": [1, 2]},
			""profile"": {""sId"": 1, ""lRN"": 99, ""lXP"": " + (xp < 100 ? 1 : 2) + @", ""h"": {""__type"": ""Freezer\\data\\hero\\HeroDef"", ""helmetId"": 0, ""weaponId"": 1}},
			""stats"": {""sId"": 1, ""aR"": {""tr"": " + trophies + @", ""a"": " + trophies / 10 + @"}},
			""resources"": {""g"": 100, ""c"": 5, ""xp"": " + xp + @"},
			""defences"": {""d"": {""a"": {""sId"": 1, ""r"": ""a"", ""l"": 0, ""d"": {""p"": [], ""s"": [{""id"": ""Start"", ""seed"": 1}]}}}}}"));
		// Kept equal to the xp written into the save's resources above.
		user.xp = xp;
		// Users are keyed by name, so a second Player with the same name replaces the first. Later
		// lookups and the removal in the profile test use this key.
		server.users[name] = user;
		return user;
	}

	// The player logs in and closes what pops up (a level-up, the elders' gift).
	static GameRun LogIn(GameServer server, string name) {
		// The client reaches the server over the loopback address, on the port the server was
		// started with.
		var run = new GameRun(server: "http://127.0.0.1:" + server.port).LogIn(name, "secret");
		// Checked once, on the first screen after login; button2 is the button that closes this
		// alert.
		if (run.Show().Contains("window AlertMenu")) run.Do("tap button2");
		return run;
	}

	// Logs the player in, runs the commands, and gives the output from the login on.
	static string Play(GameServer server, string name, params string[] commands) {
		// Disposing the run ends the session. The next Play for any player logs in fresh and sees
		// whatever server state earlier sessions left.
		using (var run = LogIn(server, name)) {
			string output = run.Finish(commands);
			// Only the part from the login's confirm tap onward is searched for lines starting "!
			// ". If that tap is absent from the output, IndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException.
			Assert.DoesNotContain("\n! ", output.Substring(output.IndexOf("> tap confirmButton")));
			return output;
		}
	}

	// Looks at the screen every step for some seconds (a passing message is seen): "show LABEL".
	static string[] Watch(string label, int seconds = 3, double step = 0.25) {
		// Makes seconds / step pairs of a wait and a show; the cast truncates the count. The
		// defaults give 3 / 0.25 = 12 pairs (24 commands), and Watch("told", 40, 1) gives 40. The
		// step is formatted with the invariant culture, so 0.25 is written "0.25" whatever the
		// machine's locale.
		return Enumerable.Range(0, (int)(seconds / step)).SelectMany(i => new[] { "wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture), "show " + label }).ToArray();
	}

	// What the screen showed at "show LABEL" (all of them).
	static string Seen(string output, string label) {
		// Seen concatenates every snapshot taken under the label, so a Watch's repeated shows
		// count together. A label never shown yields "", which makes Contains fail and
		// DoesNotContain pass.
		var seen = new System.Text.StringBuilder();
		// The match includes the newline, so "show guild" does not also match "show guildArmy".
		// Each search resumes one character past the last hit.
		for (int at = output.IndexOf("> show " + label + "\n"); at >= 0; at = output.IndexOf("> show " + label + "\n", at + 1)) {
			// A snapshot runs until the next line starting "> ", the next echoed command, or to
			// the end of the output.
			int next = output.IndexOf("\n> ", at + 1);
			seen.Append(next < 0 ? output.Substring(at) : output.Substring(at, next - at));
		}
		return seen.ToString();
	}

	// Commands and lists of commands, in order.
	static string[] Steps(params object[] steps) {
		// Each argument is either an array, flattened in place, or a single string. Any other type
		// makes the cast throw InvalidCastException. For example, Steps("tap a", Watch("x", 1,
		// 0.5)) gives tap a, wait 0.5, show x, wait 0.5, show x.
		return steps.SelectMany(x => x as string[] ?? new[] { (string)x }).ToArray();
	}

	/// <summary>
	/// Walks one alliance through many sessions: creation with a taken name, search, request and
	/// instant join, donation, ranks, settings, shop, kick, approval, leaving and rejection. Every
	/// assert on server state depends on the sessions before it.
	/// </summary>
	[Fact]
	public void AlliancesAreCreatedJoinedRunAndLeft() {
		using (var server = NewServer()) {
			// 150 xp puts lXP at 2 in Ash's save. The returned user is kept to credit shards and
			// inspect Ash's inventory later.
			var a = Player(server, "Ash", 30, 150);
			Player(server, "Birch", 20);
			Player(server, "Cedar", 10);
			// A (a level 2 hero) creates an open alliance; B's first name is taken, then B creates one that takes requests.
			string output = Play(server, "Ash", "tap guildButton", "wait 2", "tap createTab/inputElement",
				"type nameInputText Oak Guard", "type descriptionInputText We guard the oaks", "tap createButton", "wait 4", "show created");
			Assert.Contains("infoPanel/leaderContentLabel: Ash", Seen(output, "created"));
			// Button1 closes the "taken" alert. typeRightButton then changes the join type before
			// Stone Wall is created, which is why it later reads "Join by request".
			output = Play(server, "Birch", "tap guildButton", "wait 2", "tap createTab/inputElement",
				"type nameInputText Oak Guard", "type descriptionInputText Stones", "tap createButton", "wait 4", "show taken", "tap button1",
				"type nameInputText Stone Wall", "tap typeRightButton", "tap createButton", "wait 4", "show created");
			Assert.Contains("bodyLabel: THAT GUILD NAME IS TAKEN", Seen(output, "taken"));
			Assert.Contains("infoPanel/titleLabel: Stone Wall", Seen(output, "created"));
			// C finds both by name, asks to join the one that takes requests and joins the open one at once;
			// then, already in one, C can join no other; and C donates an item and a troop to A.
			output = Play(server, "Cedar", Steps("tap guildButton", "wait 2", "tap findTab/inputElement",
				"type inputText Stone", "tap searchButton", "wait 3", "tap allianceItemPrefab(Clone)/inputElement", "wait 3", "show found",
				"tap joinButton", Watch("applied"), "tap closeButton", "wait 1", "tap cancelButton",
				"type inputText Oak", "tap searchButton", "wait 3", "tap allianceItemPrefab(Clone)/inputElement", "wait 3", "tap joinButton", "wait 4", "show joined",
				"tap closeButton", "wait 1", "tap leaderboardButton", "wait 2", "tap guildsTab/inputElement", "wait 2", "tap allianceItemPrefab(Clone)/inputElement#2", "wait 3",
				"tap joinButton", "wait 1", "show again", "tap button1", "tap closeButton", "tap closeButton", "wait 1",
				"tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1", "tap memberItemPrefab(Clone)/inputElement#1", "wait 1",
				"tap donateButton", "wait 1", "tap itemsTab/inputElement", "wait 1", "tap itemPrefab(Clone)/inputElement#4", "wait 1", "tap attachButton", Watch("donated"),
				"tap donateButton", "wait 1", "tap troopsTab/inputElement", "wait 1", "tap assignButton", "wait 5"));
			// Stone Wall has one member and takes requests, so Cedar only applies to it. Oak Guard
			// is still open and Cedar joins it directly, making two members.
			Assert.Contains("infoPanel/membersLabel: 1/20 members - Join by request", Seen(output, "found"));
			Assert.Contains("bodyLabel: REQUEST SENT!", Seen(output, "applied"));
			Assert.Contains("infoPanel/membersLabel: 2/20 members", Seen(output, "joined"));
			Assert.Contains("bodyLabel: You're already in a guild!", Seen(output, "again"));
			Assert.Contains("bodyLabel: DONATED!", Seen(output, "donated"));
			// Both donations arrive in Ash's mailbox in the order sent. The item mail comes first
			// and carries item 650; the troop mail comes second and carries Rolf from Cedar's
			// Training Camp.
			var gifts = server.mailboxes["Ash"];
			Assert.Equal(650, (int)gifts[0]["i"][0]["it"]);
			Assert.Equal("Rolf", (string)gifts[1]["tr"][0]["n"]);
			// Cedar's request to Stone Wall is still pending, so Cedar appears only in Oak Guard,
			// after the leader.
			Assert.Equal(new[] { "Ash", "Cedar" }, server.guilds["Oak Guard"].ranks.Keys);
			// The leader ranks C up to the top and down again, saves the settings, edits the description,
			// buys from the alliance shop (first without shards, then with those the members won) and removes C.
			output = Play(server, "Ash", Steps("tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1", "tap memberItemPrefab(Clone)/inputElement#2", "wait 1",
				"tap rankUpButton", "wait 3", "tap rankUpButton", "wait 3", "show top", "tap rankUpButton", "wait 1", "show beyond", "tap button1",
				"tap rankDownButton", "wait 3", "show down", "tap closeButton", "wait 1",
				"tap optionsTab/inputElement", "wait 1", "tap typeRightButton", "tap saveButton", Watch("saved"),
				"tap infoTab/inputElement", "wait 1", "tap descriptionButton", "wait 1", "type messageText Oaks and acorns", "tap searchButton", "wait 4", "show described",
				"tap closeButton", "wait 1", "tap merchantsButton", "wait 2", "tap gearTab/inputElement", "wait 1", "tap purchaseButton/inputElement#3", "wait 1", "show poor"));
			// Ranks run from Member up through Officer to General. Two promotions from Member
			// reach General, a third is refused, and one demotion lands on Officer.
			Assert.Contains("memberLabel: General", Seen(output, "top"));
			Assert.Contains("bodyLabel: You can't promote beyond General!", Seen(output, "beyond"));
			Assert.Contains("memberLabel: Officer", Seen(output, "down"));
			Assert.Contains("bodyLabel: SAVED!", Seen(output, "saved"));
			Assert.Contains("infoPanel/descriptionLabel: Oaks and acorns", Seen(output, "described"));
			Assert.Contains("bodyLabel: Your guild doesn't have enough Arclite Shards for this yet!", Seen(output, "poor"));
			// Pressing typeRightButton once in the options moved the open Oak Guard to "INVITE";
			// Cedar's Officer rank is stored as 1.
			Assert.Equal("INVITE", server.guilds["Oak Guard"].regType);
			Assert.Equal(1, server.guilds["Oak Guard"].ranks["Cedar"]);
			// The first purchase was refused. After 25 shards are credited, the later assert
			// leaves 5, so this gear item costs 20 shards.
			server.AddAllianceShards(a, 25);
			output = Play(server, "Ash", Steps("tap merchantsButton", "wait 2", "tap gearTab/inputElement", "wait 1", "tap purchaseButton/inputElement#3", Watch("bought"),
				"tap closeButton", "wait 1", "tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1", "tap memberItemPrefab(Clone)/inputElement#2", "wait 1",
				"tap kickButton", "wait 1", "tap button1", "wait 4", "show kicked"));
			Assert.Contains("bodyLabel: PURCHASED\n FOR GUILD!", Seen(output, "bought"));
			Assert.DoesNotContain("window GuildMemberInfoAdminMenu", Seen(output, "kicked"));
			Assert.Equal(5, server.guilds["Oak Guard"].shards);
			// Although the alert says the purchase was for the guild, item 302 is found in Ash's
			// own inventory part.
			Assert.Contains(a.Part("in")["i"], i => (int)i["it"] == 302);
			// After the kick, AllianceOf gives an empty string for Cedar.
			Assert.Equal("", server.AllianceOf(server.users["Cedar"]));
			// B approves C's request; C leaves, asks again and is turned down.
			output = Play(server, "Birch", Steps("tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1", "tap pendingTab/inputElement", "wait 2",
				"tap approveButton", Watch("approved")));
			// Birch approves Cedar's pending request to Stone Wall; Cedar is then a member there
			// until the next session leaves it.
			Assert.Contains("bodyLabel: CEDAR APPROVED!", Seen(output, "approved"));
			Play(server, "Cedar", "tap guildButton", "wait 2", "tap optionsTab/inputElement", "wait 1", "tap leaveButton", "wait 1", "tap button1", "wait 4",
				"tap guildButton", "wait 2", "tap findTab/inputElement", "type inputText Stone", "tap searchButton", "wait 3",
				"tap allianceItemPrefab(Clone)/inputElement", "wait 3", "tap joinButton", "wait 4");
			// After leaving Stone Wall, Cedar applies to it again, so applications again holds
			// exactly Cedar.
			Assert.Equal(new[] { "Cedar" }, server.guilds["Stone Wall"].applications);
			output = Play(server, "Birch", "tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1", "tap pendingTab/inputElement", "wait 2",
				"tap rejectButton", "wait 3", "show rejected");
			// Rejecting removes the request from applications without adding Cedar to ranks, so
			// Birch stays the only member.
			Assert.Contains("membersPanel/titleLabel: 0 member requests", Seen(output, "rejected"));
			Assert.Empty(server.guilds["Stone Wall"].applications);
			Assert.Equal(new[] { "Birch" }, server.guilds["Stone Wall"].ranks.Keys);
		}
	}

	/// <summary>
	/// Ash and Birch are seeded with email addresses and Cedar without one. Only Cedar's chat
	/// attempt is sent to RegisterFullMenu.
	/// </summary>
	[Fact]
	public void WorldAndAllianceChatReachOtherPlayers() {
		using (var server = NewServer()) {
			Player(server, "Ash", 30, email: "ash@example.org");
			Player(server, "Birch", 20, email: "birch@example.org");
			Player(server, "Cedar", 10);
			// Taps the chat button twice with a pause, then waits for the room to load. Steps
			// splices this array into each script.
			string[] openChat = { "tap chatButton", "wait 1", "tap chatButton", "wait 3" };
			// A writes in the world room (the unchanged "YOUR MESSAGE" is not sent) and in the alliance's room.
			string output = Play(server, "Ash", Steps("tap guildButton", "wait 2", "tap createTab/inputElement", "type nameInputText Oak Guard",
				"tap createButton", "wait 4", "tap closeButton", "wait 1", openChat, "tap sendButton", "wait 2", "show unsent",
				"type messageText Hello world", "tap sendButton", "wait 2", "show sent", "tap closeButton", "wait 1",
				"tap guildButton", "wait 2", "tap chatTab/inputElement", "wait 2", "type messageText Hi guild", "tap sendButton", "wait 2", "show guild"));
			// Ash has just created Oak Guard, so the GUILD tab appears. The absence of any
			// bodyLabel shows that tapping send with the unchanged text posted nothing.
			Assert.Contains("tabManager/tab1/infoLabel: GUILD", Seen(output, "unsent"));
			Assert.DoesNotContain("bodyLabel", Seen(output, "unsent"));
			Assert.Contains("itemContainer/chatItemPrefab(Clone)/bodyLabel: Hello world", Seen(output, "sent"));
			Assert.Contains("chatPanel/itemContainer/chatItemPrefab(Clone)/bodyLabel: Hi guild", Seen(output, "guild"));
			// B sees the world message; after joining A's alliance, B sees its room too.
			output = Play(server, "Birch", Steps(openChat, "show world", "tap closeButton", "wait 1", "tap guildButton", "wait 2",
				"tap findTab/inputElement", "type inputText Oak", "tap searchButton", "wait 3", "tap allianceItemPrefab(Clone)/inputElement", "wait 3",
				"tap joinButton", "wait 4", "tap chatTab/inputElement", "wait 3", "show guild", "tap closeButton", "wait 1",
				openChat, "type messageText Hi all", "tap sendButton", "wait 2", "tap tabManager/tab1/inputElement", "wait 3", "show room"));
			// Before joining, Birch sees Ash's world message but neither the guild tab nor the
			// guild's message.
			Assert.Contains("itemContainer/chatItemPrefab(Clone)/nameLabel: Ash", Seen(output, "world"));
			Assert.Contains("itemContainer/chatItemPrefab(Clone)/bodyLabel: Hello world", Seen(output, "world"));
			Assert.DoesNotContain("Hi guild", Seen(output, "world"));
			Assert.DoesNotContain("tab1", Seen(output, "world"));
			// After joining Oak Guard, Birch sees Ash's earlier guild message in the alliance's
			// chat tab.
			Assert.Contains("chatPanel/itemContainer/chatItemPrefab(Clone)/bodyLabel: Hi guild", Seen(output, "guild"));
			// The chat's guild room lists its messages older than the world room's newest.
			Assert.Contains("itemContainer/chatItemPrefab(Clone)/bodyLabel: Hi guild", Seen(output, "room"));
			// C has no full account: chat asks C to complete it first.
			output = Play(server, "Cedar", Steps(openChat, "show cedar"));
			// Cedar, who has no email, gets RegisterFullMenu instead of ChatMenu from the same
			// chat taps.
			Assert.Contains("window RegisterFullMenu", Seen(output, "cedar"));
			Assert.DoesNotContain("window ChatMenu", Seen(output, "cedar"));
		}
	}

	/// <summary>
	/// Two sessions overlap here: Birch stays logged in while Ash sends, so Birch learns of the
	/// mail through a running session rather than at login.
	/// </summary>
	[Fact]
	public void MailWithAnItemIsReadTakenRepliedToAndArchived() {
		using (var server = NewServer()) {
			Player(server, "Ash");
			var b = Player(server, "Birch");
			// B is playing when A sends B a mail with a Holmwood Sap attached.
			using (var runB = LogIn(server, "Birch")) {
				// The mailbox is empty at first. Ash attaches the first item in the picker; the
				// final count of item 600 shows it is the sap.
				string output = Play(server, "Ash", Steps("tap mailButton", "wait 1", "show empty", "tap sendButton", "wait 1",
					"type toText Birch", "type messageText Sap for you", "tap attachButton", "wait 1", "tap itemPrefab(Clone)/inputElement", "wait 1",
					"tap attachButton", "wait 1", "tap sendButton", Watch("sent")));
				Assert.Contains("bodyLabel: SENT!", Seen(output, "sent"));
				// One mail has reached Birch, so the sequence is 1.
				Assert.Equal(1, b.mailSequence);
				// B is told on the next word from the server, reads it, is held up archiving it with the sap unclaimed,
				// takes the sap, replies and archives it.
				output = runB.Finish(Steps(Watch("told", 40, 1),
					"tap mailButton", "wait 1", "show inbox", "tap itemPrefab(Clone)/inputElement", "wait 1", "show read",
					"tap archiveButton", "wait 1", "show held", "tap button2", "wait 1", "tap itemIcons/Container/itemPrefab(Clone)/inputElement", "wait 1",
					"tap useButton", "wait 2", "show taken", "tap replyButton", "wait 1", "type messageText Thank you", "tap sendButton", Watch("replied"),
					"tap itemPrefab(Clone)/inputElement", "wait 1", "tap archiveButton", "wait 2", "show archived"));
				// runB was opened with LogIn rather than Play, so this whole output is checked
				// here for lines starting "! ". Birch polls for up to 40 seconds for the notice.
				Assert.DoesNotContain("\n! ", output);
				Assert.Contains("notice: YOU HAVE 1 NEW MAIL", Seen(output, "told"));
				Assert.Contains("itemContainer/itemPrefab(Clone)/subjectLabel: Message from Ash", Seen(output, "inbox"));
				Assert.Contains("messageLabel: Sap for you", Seen(output, "read"));
				Assert.Contains("fromLabel: ASH", Seen(output, "read"));
				// Archiving with the sap still attached asks for confirmation. Button2 keeps the
				// mail, and the sap is then taken with the use button before replying and
				// archiving.
				Assert.Contains("bodyLabel: You have unclaimed items in this mail. Delete anyway?", Seen(output, "held"));
				Assert.DoesNotContain("itemIcons/Container", Seen(output, "taken"));
				Assert.Contains("bodyLabel: SENT!", Seen(output, "replied"));
				Assert.DoesNotContain("window MailItemMenu", Seen(output, "archived"));
				Assert.DoesNotContain("subjectLabel", Seen(output, "archived"));
				// Birch's box holds only Ash's mail, and Ash's box only the reply, so Single
				// succeeds on both.
				var mail = server.mailboxes["Birch"].Single();
				Assert.Equal(new[] { 0 }, mail["iD"].Select(d => (int)d));
				Assert.True((bool)mail["archived"]);
				Assert.Equal("Thank you", (string)server.mailboxes["Ash"].Single()["m"]);
				// Birch was seeded with one item 600, and claiming the attachment adds one, for a
				// total of 2.
				Assert.Equal(2, b.Part("in")["i"].Where(i => (int)i["it"] == 600).Sum(i => (int)i["a"]));
			}
		}
	}

	// An alliance the players formed earlier, its leader first.
	static Guild Alliance(GameServer server, string name, params string[] members) {
		// The guild is built straight in memory, always OPEN with room for 20. The first member
		// becomes the owner.
		var g = new Guild { name = name, owner = members[0], regType = "OPEN", memberLimit = 20, dateAdded = DateTime.UtcNow };
		foreach (var m in members) {
			// The leader gets rank 3 and every other member rank 0. Promotions then move members
			// through 1 (Officer) and 2 (General).
			g.ranks[m] = m == members[0] ? 3 : 0;
			// Each member's "st" part is edited in place to name the guild, then marked with
			// Changed("st").
			server.users[m].Part("st")["aId"] = name;
			server.users[m].Changed("st");
		}
		// Registering under the name replaces any guild of that name; the assignment's value is
		// returned so callers can adjust it.
		return server.guilds[name] = g;
	}

	/// <summary>
	/// Ash has 300 trophies, Birch 200, and Player1 to Player50 have 1 to 50. The trophy board is
	/// therefore Ash, Birch, then Player50 down, so rank n holds Player(53 - n). Rank 50 is Player3
	/// and rank 52 is Player1. Page 1 shows 50 rows and page 2 the last two, which is why page 1
	/// lacks prevButton and page 2 lacks nextButton.
	/// </summary>
	[Fact]
	public void BoardsRankPlayersAndAlliancesPageAndOpenProfiles() {
		using (var server = NewServer()) {
			Player(server, "Ash", 300);
			Player(server, "Birch", 200);
			for (int i = 1; i <= 50; i++) Player(server, "Player" + i, i);
			Alliance(server, "Oak Guard", "Ash", "Player1");
			// Stone Wall's army rating is 205 + 55 + 54 = 314, above Oak Guard's 305 + 6 = 311.
			// Its trophies, 200 + 50 + 49 = 299, fall below Oak Guard's 300 + 1 = 301. So each
			// guild heads a different board.
			Alliance(server, "Stone Wall", "Birch", "Player50", "Player49");
			string output = Play(server, "Ash", "tap leaderboardButton", "wait 2", "show trophies", "tap nextButton", "wait 2", "show page2",
				"tap prevButton", "wait 2", "show page1", "tap switchSubTypeButton", "wait 2", "show army", "tap pvpTab/inputElement", "wait 2", "show pvp", "tap mineTab/inputElement", "wait 2", "show mines",
				"tap guildsTab/inputElement", "wait 2", "show guildArmy", "tap allianceArmyRatingItemPrefab(Clone)/inputElement#1", "wait 3", "show guild",
				"tap closeButton", "wait 1", "tap switchSubTypeButton", "wait 2", "show guilds",
				"tap playersTab/inputElement", "wait 2", "tap trophyItemPrefab(Clone)/inputElement#2", "wait 3", "show profile", "tap closeButton", "wait 1", "tap closeButton", "wait 1",
				"tap eventButton", "wait 2", "tap leaderboardTab/inputElement", "wait 2", "show event");
			string trophies = Seen(output, "trophies");
			Assert.Contains("titleLabel: TOP HEROES", trophies);
			Assert.Contains("rankLabel: 1\n  itemContainer/trophyItemPrefab(Clone)/nameLabel: Ash\n  itemContainer/trophyItemPrefab(Clone)/ratingLabel: 300", trophies);
			Assert.Contains("rankLabel: 50\n  itemContainer/trophyItemPrefab(Clone)/nameLabel: Player3\n", trophies);
			Assert.Contains("nextButton", trophies);
			Assert.DoesNotContain("prevButton", trophies);
			string page2 = Seen(output, "page2");
			Assert.Contains("pageLabel: Page 2", page2);
			Assert.Contains("rankLabel: 52\n  itemContainer/trophyItemPrefab(Clone)/nameLabel: Player1\n", page2);
			Assert.Contains("prevButton", page2);
			Assert.DoesNotContain("nextButton", page2);
			Assert.Contains("pageLabel: Page 1", Seen(output, "page1"));
			Assert.Contains("armyRatingItemPrefab(Clone)/nameLabel: Birch\n  itemContainer/armyRatingItemPrefab(Clone)/ratingLabel: 205", Seen(output, "army"));
			// The PvP rating shown is the stats aR.a value, 300 / 10 = 30 for Ash.
			Assert.Contains("pvpItemPrefab(Clone)/nameLabel: Ash\n  itemContainer/pvpItemPrefab(Clone)/ratingLabel: 30", Seen(output, "pvp"));
			Assert.Contains("titleLabel: TOP MINES\n  itemContainer/mineItemPrefab(Clone)/rankLabel: 1\n  itemContainer/mineItemPrefab(Clone)/nameLabel: Ash", Seen(output, "mines"));
			Assert.Contains("titleLabel: TOP GUILDS", Seen(output, "guilds"));
			Assert.Contains("rankLabel: 1\n  itemContainer/allianceItemPrefab(Clone)/nameLabel: Oak Guard\n  itemContainer/allianceItemPrefab(Clone)/ratingLabel: 301", Seen(output, "guilds"));
			Assert.Contains("rankLabel: 1\n  itemContainer/allianceArmyRatingItemPrefab(Clone)/nameLabel: Stone Wall\n  itemContainer/allianceArmyRatingItemPrefab(Clone)/ratingLabel: 314", Seen(output, "guildArmy"));
			Assert.Contains("infoPanel/titleLabel: Stone Wall", Seen(output, "guild"));
			// The second row of the trophy board is Birch, whose army rating is 200 + 5.
			Assert.Contains("titleLabel: Birch\n  allianceLabel: Stone Wall\n  trophiesLabel: 200\n  armyRatingLabel: 205", Seen(output, "profile"));
			Assert.Contains("leaderboardPanel/itemContainer/leaderboardItemPrefab(Clone)/nameLabel: Ash", Seen(output, "event"));
		}
	}

	/// <summary>
	/// Ash has 30 trophies, Birch 20 and Cedar 10, so on the trophy board Birch is row 2 and Cedar
	/// row 3. Ash's 50 xp keeps lXP at 1, shown as 50/100.
	/// </summary>
	[Fact]
	public void ProfilesShowReportAndEquip() {
		using (var server = NewServer()) {
			var a = Player(server, "Ash", 30, 50);
			Player(server, "Birch", 20);
			Player(server, "Cedar", 10);
			Alliance(server, "Stone Wall", "Birch");
			// Before any login, sword 402 in the shared codex is given an AttackCrit bonus of 5.
			// Json.NET's parser accepts the unquoted keys and single quotes here.
			server.codex["cIt"]["swords"].First(i => (int)i["id"] == 402)["b"] = JArray.Parse("[{t:'AttackCrit',a:5}]");
			// A opens B's profile from the board, reports B and views B's mine; then C's, whose account is gone.
			string output = Play(server, "Ash", "tap leaderboardButton", "wait 2", "tap trophyItemPrefab(Clone)/inputElement#2", "wait 3", "show profile",
				"tap reportButton", "wait 0.5", "show reported", "wait 3", "tap viewMineButton", "wait 5", "show mine");
			Assert.Contains("titleLabel: Birch\n  allianceLabel: Stone Wall\n  trophiesLabel: 20", Seen(output, "profile"));
			Assert.Contains("bodyLabel: REPORTED!", Seen(output, "reported"));
			// One report is stored, naming the reported player and the reporter.
			Assert.Equal("Birch", (string)server.reports.Single()["user"]);
			Assert.Equal("Ash", (string)server.reports.Single()["by"]);
			Assert.Contains("scene: Game", Seen(output, "mine"));
			using (var run = LogIn(server, "Ash")) {
				run.Do("tap leaderboardButton", "wait 2", "show board");
				// WaitFor blocks until the board has loaded, so Cedar is removed after the row is
				// listed but before it is tapped.
				run.WaitFor("pageLabel: Page 1");
				server.users.Remove("Cedar");
				output = run.Finish("tap trophyItemPrefab(Clone)/inputElement#3", "wait 3", "show gone");
				Assert.Contains("nameLabel: Cedar", Seen(output, "board"));
				// The profile lookup for the removed name fails, and the player sees an OOPS alert
				// instead of a profile.
				Assert.Contains("window AlertMenu\n  titleLabel: OOPS\n  bodyLabel: THERE IS NO PLAYER CALLED CEDAR", Seen(output, "gone"));
			}
			// A's own profile: level, equipment and items; A equips the Iron Sword (5 crit chance) and the hero is synced.
			output = Play(server, "Ash", "tap heroButton", "wait 2", "show info", "tap equipTab/inputElement", "wait 1", "show equip",
				"tap equipButton/inputElement", "wait 1", "show equipped", "tap tabManager/itemsTab/inputElement", "wait 1", "show items",
				"tap closeButton", "wait 1", "tap heroButton", "wait 2", "tap equipTab/inputElement", "wait 1", "show again", "tap closeButton", "wait 1", "tap leaderboardButton", "wait 2");
			Assert.Contains("infoPanel/descriptionLabel: Level 1 - ", Seen(output, "info"));
			Assert.Contains("infoPanel/xpAmountLabel: 50/100", Seen(output, "info"));
			Assert.Contains("equipPanel/itemContainer/itemPrefab(Clone)/titleLabel: IRON SWORD", Seen(output, "equip"));
			// Equipping the Iron Sword from slot 2 is what later turns weaponId from 1 into 2.
			Assert.Contains("equipPanel/heroSlots/itemPrefab(Clone)/numberLabel: 10", Seen(output, "equipped"));
			Assert.Contains("inventoryPanel/storageLabel: INVENTORY: 5/", Seen(output, "items"));
			// The sword's crit chance, counted once however often the profile opens.
			Assert.Contains("equipPanel/heroSlots/itemPrefab(Clone)/numberLabel: 10\n  equipPanel/heroSlots/itemPrefab(Clone)/numberLabel: 5\n", Seen(output, "again"));
			Assert.Equal(2, (int)a.Part("pr")["h"]["weaponId"]);
		}
	}

	/// <summary>
	/// Four guilds' worth of rules are tried with one player. Shut Gate is CLOSED, Open Oak is full
	/// with its leader alone at a limit of 1, and Ask Ash is INVITE.
	/// </summary>
	[Fact]
	public void JoiningTakesOpenAlliancesAtOnceAsksInviteOnesAndRefusesClosedOrFullOnes() {
		using (var server = NewServer()) {
			Player(server, "Ash");
			Player(server, "Birch");
			Player(server, "Cedar");
			Player(server, "Dorn");
			Alliance(server, "Ask Ash", "Ash").regType = "INVITE";
			Alliance(server, "Shut Gate", "Dorn").regType = "CLOSED";
			Alliance(server, "Open Oak", "Birch").memberLimit = 1;
			// Each search starts by tapping cancelButton to clear the previous one before typing
			// the new name.
			string[] find(string name) {
				return new[] { "tap cancelButton", "type inputText " + name, "tap searchButton", "wait 3", "tap allianceItemPrefab(Clone)/inputElement", "wait 3" };
			}
			string output = Play(server, "Cedar", Steps("tap guildButton", "wait 2", "tap findTab/inputElement", "type inputText Gate", "tap searchButton", "wait 3",
				"tap allianceItemPrefab(Clone)/inputElement", "wait 3", "tap joinButton", "wait 1", "show closed", "tap button1", "tap closeButton", "wait 1",
				find("Open Oak"), "tap joinButton", "wait 1", "show full", "tap button1", "tap closeButton", "wait 1",
				find("Ask"), "tap joinButton", Watch("asked"), "tap closeButton", "wait 1"));
			Assert.Contains("bodyLabel: You cannot join a closed guild", Seen(output, "closed"));
			Assert.Contains("bodyLabel: You cannot join a full guild", Seen(output, "full"));
			Assert.Contains("bodyLabel: REQUEST SENT!", Seen(output, "asked"));
			// Only the INVITE guild records an application, and Cedar remains in no alliance after
			// all three attempts.
			Assert.Equal(new[] { "Cedar" }, server.guilds["Ask Ash"].applications);
			Assert.Equal("", server.AllianceOf(server.users["Cedar"]));
			// Raising the limit lets the same OPEN guild take Cedar at once in the next session.
			server.guilds["Open Oak"].memberLimit = 20;
			output = Play(server, "Cedar", Steps("tap guildButton", "wait 2", "tap findTab/inputElement", "type inputText Open Oak", "tap searchButton", "wait 3",
				"tap allianceItemPrefab(Clone)/inputElement", "wait 3", "tap joinButton", "wait 4", "show joined"));
			Assert.Contains("window GuildPlayerMenu\n  infoPanel/titleLabel: Open Oak", Seen(output, "joined"));
			Assert.Equal("Open Oak", server.AllianceOf(server.users["Cedar"]));
		}
	}

	/// <summary>
	/// All three start in Oak Guard with Ash at rank 3 and the others at 0. In the members list,
	/// row 1 is Ash, row 2 Birch and row 3 Cedar.
	/// </summary>
	[Fact]
	public void OnlyAdminsChangeRanksWithinMemberToGeneral() {
		using (var server = NewServer()) {
			Player(server, "Ash", 30);
			Player(server, "Birch", 20);
			Player(server, "Cedar", 10);
			Alliance(server, "Oak Guard", "Ash", "Birch", "Cedar");
			// A member sees no rank or kick buttons on the others, and none on the leader.
			string output = Play(server, "Cedar", "tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1",
				"tap memberItemPrefab(Clone)/inputElement#2", "wait 1", "show member", "tap closeButton", "wait 1", "tap memberItemPrefab(Clone)/inputElement#3", "wait 1", "show self");
			// A rank-0 member sees only donate, profile and close on another member, and only
			// close on their own row.
			Assert.Contains("tap: donateButton, profileButton, closeButton", Seen(output, "member"));
			Assert.Contains("tap: closeButton, background", Seen(output, "self"));
			// The leader can't demote a Member nor promote past General; a General may then rank others but not the leader.
			output = Play(server, "Ash", "tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1",
				"tap memberItemPrefab(Clone)/inputElement#3", "wait 1", "tap rankDownButton", "wait 1", "show bottom", "tap button1", "tap closeButton", "wait 1",
				"tap memberItemPrefab(Clone)/inputElement#2", "wait 1", "tap rankUpButton", "wait 3", "tap rankUpButton", "wait 3", "show general");
			// Cedar is already at rank 0, so the leader's demotion is refused; two promotions take
			// Birch to 2, General.
			Assert.Contains("bodyLabel: You can't demote beyond Member!", Seen(output, "bottom"));
			Assert.Contains("memberLabel: General", Seen(output, "general"));
			Assert.Equal(2, server.guilds["Oak Guard"].ranks["Birch"]);
			output = Play(server, "Birch", "tap guildButton", "wait 2", "tap membersTab/inputElement", "wait 1",
				"tap memberItemPrefab(Clone)/inputElement#1", "wait 1", "show leader", "tap closeButton", "wait 1",
				"tap memberItemPrefab(Clone)/inputElement#3", "wait 1", "tap rankUpButton", "wait 3", "show officer");
			// Even as General, Birch gets no rank or kick buttons on the leader's row, yet can
			// promote Cedar to Officer, rank 1.
			Assert.Contains("nameLabel: Ash\n  memberLabel: Leader\n  tap: donateButton, profileButton, closeButton", Seen(output, "leader"));
			Assert.Contains("memberLabel: Officer", Seen(output, "officer"));
			Assert.Equal(1, server.guilds["Oak Guard"].ranks["Cedar"]);
		}
	}

	/// <summary>
	/// B logs in by hand through the settings screen instead of LogIn, so the login snapshots are
	/// captured. The third SendMail passes "Defence" as a type; that mail is never listed yet still
	/// advances the sequence.
	/// </summary>
	[Fact]
	public void MailIsFetchedBySequenceAndOnlyStandardMailIsListed() {
		using (var server = NewServer()) {
			Player(server, "Ash");
			var b = Player(server, "Birch");
			// Two mails and a defence report reach B's box while B is away: B is told of the two and lists them.
			server.SendMail(b, "Ash", "Message from Ash", "First", null, null, DateTime.UtcNow);
			server.SendMail(b, "Ash", "Message from Ash", "Second", null, null, DateTime.UtcNow);
			// After these three sends, Birch's sequence is 3, counting the Defence mail.
			server.SendMail(b, "_Raiders", "Your mine was raided", "Report", null, null, DateTime.UtcNow, "Defence");
			using (var run = new GameRun(server: "http://127.0.0.1:" + server.port)) {
				run.Do(Steps("wait 3", "tap button1", "tap settingsButton", "tap loginButton", "type usernameText Birch", "type passwordText secret", "tap confirmButton",
					Watch("login", 8, 0.5), "tap mailButton", "wait 1", "show first", "tap itemPrefab(Clone)/inputElement#1", "wait 1", "tap archiveButton", "wait 2", "show archived", "tap closeButton", "wait 0.01"));
				// "wait 0.01" serves as a marker. WaitFor blocks until it is reached, so the
				// sequence check and the third mail come after the archive.
				run.WaitFor("> wait 0.01");
				Assert.Equal(3, b.mailSequence);
				// A third mail comes while B plays: only it is fetched, and B's list now holds it and the one kept.
				server.SendMail(b, "Ash", "Message from Ash", "Third", null, null, DateTime.UtcNow);
				string output = run.Finish(Steps(Watch("told", 40, 1),
					"tap mailButton", "wait 1", "show second"));
				// The login notice counts 2, leaving out the Defence mail, and the list shows two
				// subjects from Ash.
				Assert.Contains("notice: YOU HAVE 2 NEW MAILS", Seen(output, "login"));
				Assert.Equal(2, Seen(output, "first").Split("subjectLabel: Message from Ash").Length - 1);
				Assert.DoesNotContain("Your mine was raided", output);
				// Archiving the first row leaves one subject in the list.
				Assert.Equal(1, Seen(output, "archived").Split("subjectLabel").Length - 1);
				// Only the new third mail is announced while Birch plays. The list again shows
				// two, the kept one and the new one, and mailbox entry 1 is archived.
				Assert.Contains("notice: YOU HAVE 1 NEW MAIL", Seen(output, "told"));
				Assert.Equal(2, Seen(output, "second").Split("subjectLabel: Message from Ash").Length - 1);
				Assert.True((bool)server.mailboxes["Birch"][1]["archived"]);
			}
		}
	}
}
