// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient. The setting GAME_SERVER (default
// http://127.0.0.1:5757) takes the place of the scheme and host of every address the game names, so no
// run reaches the addresses written in the code. The request completes before the constructor returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class WWWForm {
		readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, object>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { fields.Add(new KeyValuePair<string, object>(fieldName, contents)); }
		/// <summary>
		/// The file name and MIME type are dropped, and binary fields go out as Base64 text in the
		/// url-encoded body, where Unity's WWWForm switches to multipart/form-data once binary data
		/// is added.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }

		public Dictionary<string, string> headers {
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(Encode()); } }

		// The fields as the server receives them.
		public IEnumerable<KeyValuePair<string, string>> Fields {
			get { return fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value as string ?? Convert.ToBase64String((byte[])f.Value))); }
		}

		internal string Encode() {
			return string.Join("&", Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
		}
	}

	public class WWW : IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		byte[] body = new byte[0];

		public static string ServerBase {
			get {
				var env = Environment.GetEnvironmentVariable("GAME_SERVER");
				return (string.IsNullOrEmpty(env) ? "http://127.0.0.1:5757" : env).TrimEnd('/');
			}
		}

		// The address a request really goes to: the setting's server, with the game's path and query.
		public static string Redirect(string url) {
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https")) return url;
			return ServerBase + "/" + u.Host + u.PathAndQuery;
		}

		public WWW(string url) : this(url, (byte[])null, (Dictionary<string, string>)null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, headers == null ? null : headers.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => headers[k].ToString())) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			Send(postData, headers);
		}

		void Send(byte[] postData, Dictionary<string, string> headers) {
			try {
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					string type;
					if (headers != null && headers.TryGetValue("Content-Type", out type)) req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				req.Headers.TryAddWithoutValidation("X-Game-Clock", ((long)(Time.clockUtc - new DateTime(1970, 1, 1)).TotalSeconds).ToString());
				req.Headers.TryAddWithoutValidation("X-Game-Run", Time.startedUtc.Ticks.ToString());
				if (headers != null) {
					foreach (var h in headers) if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var res = http.Send(req)) {
					using (var ms = new MemoryStream()) {
						res.Content.ReadAsStream().CopyTo(ms);
						body = ms.ToArray();
					}
					responseHeaders = res.Headers.Concat(res.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) {
				error = "Couldn't connect to host (" + e.GetBaseException().Message + ")";
			}
			isDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get; private set; }
		public byte[] bytes { get { return body; } }
		public string text { get { return Encoding.UTF8.GetString(body); } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		/// <summary>
		/// These always give a fresh 1x1 texture and an empty clip, whatever the body holds, where
		/// Unity decodes the downloaded data.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(1, 1); } }
		public AudioClip audioClip { get { return new AudioClip(); } }

		/// <summary>
		/// This does nothing, where Unity's Dispose aborts an unfinished request.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }
	}
}
