/*
 * AuthWWW.Parse takes the transport's error text (null when there is none) and the body. A body
 * holding an error object gives a controlled error with its code and desc, and the json is still
 * kept. An error text with an empty body gives no json and a connection error.
 */
using Xunit;

// Every request's answer goes through AuthWWW: the game tells a server's refusal from a lost connection by it.
public class AuthWWWTests {
	[Fact]
	public void AnAnswerWithoutErrorIsAResult() {
		var result = AuthWWW.Parse(null, "{\"cmdId\":1,\"userKey\":\"k\"}");
		Assert.Null(result.error);
		Assert.Equal("k", result.json.GetString("userKey", null));
	}

	[Fact]
	public void TheServersErrorIsControlled() {
		var result = AuthWWW.Parse("400 Bad Request", "{\"error\":{\"code\":601,\"desc\":\"Wrong password\"}}");
		Assert.NotNull(result.json);
		Assert.Equal(601, result.error.code);
		Assert.Equal("Wrong password", result.error.desc);
		Assert.True(result.error.IsControlledError());
		Assert.False(result.error.IsConnectionError());
	}

	[Fact]
	public void NoAnswerIsAConnectionError() {
		var result = AuthWWW.Parse("Couldn't connect to host", "");
		Assert.Null(result.json);
		Assert.True(result.error.IsConnectionError());
		Assert.False(result.error.IsControlledError());
	}
}
