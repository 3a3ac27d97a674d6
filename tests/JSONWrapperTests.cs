/*
 * Checks the JSON wrapper on typed reads with defaults, on a text round trip of entities and lists
 * of them, and on text that does not parse. Each test builds a wrapper from text or by Put, then
 * reads values back and compares them.
 */
using System.Collections.Generic;
using Client.Data;
using Xunit;

// JSONWrapper carries every answer of the server and every piece of stored user data.
public class JSONWrapperTests {
	[Fact]
	public void ReadsValuesAndLeavesMissingOnesAlone() {
		var json = new JSONWrapper("{\"n\":\"12\",\"f\":1.5,\"b\":1,\"s\":\"x\",\"t\":\"Attack\",\"l\":[1,2,3]}");
		// missing starts at 7 so a failed read of an absent key can be seen leaving the ref value
		// untouched.
		int n = 0, missing = 7;
		float f = 0;
		bool b;
		string s = null;
		var list = new List<int>();
		// "n" is stored as the string "12", yet the int read succeeds with 12, so numeric strings
		// are converted.
		Assert.True(json.Get("n", ref n));
		Assert.Equal(12, n);
		Assert.True(json.Get("f", ref f));
		Assert.Equal(1.5f, f);
		Assert.True(json.Get("b", out b));
		Assert.True(b);
		Assert.True(json.Get("s", ref s));
		Assert.Equal("x", s);
		Assert.False(json.Get("nothing", ref missing));
		Assert.Equal(7, missing);
		// The stored string "Attack" parses to the enum value; an absent key gives back the passed
		// default.
		Assert.Equal(Mail.Type.Attack, json.GetEnum("t", Mail.Type.Standard));
		Assert.Equal(Mail.Type.Standard, json.GetEnum("none", Mail.Type.Standard));
		Assert.True(json.Get("l", ref list));
		Assert.Equal(new[] { 1, 2, 3 }, list);
		Assert.Equal("d", json.GetString("none", "d"));
		Assert.Equal(5, json.GetInt("none", 5));
	}

	[Fact]
	public void EntitiesAndListsOfThemRoundTrip() {
		var mail = new Mail { type = Mail.Type.Defence, _id = "m1", subject = "hi", message = "text", sequenceId = 3, dateAdded = new MongoDate(1000) };
		mail.itemDecisions.Add(2);
		var outer = new JSONWrapper();
		// The same mail goes into the list twice and two come back, so duplicates are kept.
		outer.Put<Mail>("mail", new List<Mail> { mail, mail });
		outer.Put("one", mail);

		// Serialising to text and parsing it again makes the checks cover the JSON form, not only
		// the in-memory object.
		var back = new JSONWrapper(outer.ConvertToJSON());
		var mails = new List<Mail>();
		Assert.True(back.Get<Mail>("mail", ref mails));
		Assert.Equal(2, mails.Count);
		Mail one = null;
		Assert.True(back.Get("one", ref one));
		Assert.Equal(Mail.Type.Defence, one.type);
		Assert.Equal("hi", one.subject);
		Assert.Equal(3, one.sequenceId);
		Assert.Equal(1000, one.dateAdded.sec);
		Assert.Equal(new List<int> { 2 }, one.itemDecisions);
	}

	[Fact]
	public void InvalidTextGivesAnEmptyObject() {
		var json = new JSONWrapper("not json");
		// Text that does not parse gives an empty object, written as "{}", and any read on it
		// returns false.
		Assert.Equal("{}", json.ConvertToJSON());
		JSONWrapper nested = new JSONWrapper();
		Assert.False(json.Get("x", ref nested));
	}
}
