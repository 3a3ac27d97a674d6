// Stand-in for the MiniJSON helper (jsonEncode/jsonDecode): real JSON through System.Text.Json; objects decode to Hashtable, arrays to ArrayList, numbers to double.
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON {
	static bool lastDecodeOk = true;

	public static object jsonDecode(string json) {
		lastDecodeOk = false;
		if (json == null) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				object result = ToObject(doc.RootElement);
				lastDecodeOk = true;
				return result;
			}
		} catch (JsonException) {
			return null;
		}
	}

	public static bool lastDecodeSuccessful() {
		return lastDecodeOk;
	}

	public static string jsonEncode(object json) {
		StringBuilder sb = new StringBuilder();
		Write(json, sb);
		return sb.ToString();
	}

	static object ToObject(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
			return list;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number: return e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}

	static void Write(object value, StringBuilder sb) {
		if (value == null) { sb.Append("null"); return; }
		if (value is string || value is char) { WriteString(value.ToString(), sb); return; }
		if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
		if (value is IDictionary) {
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value) {
				if (!first) sb.Append(',');
				first = false;
				WriteString(entry.Key.ToString(), sb);
				sb.Append(':');
				Write(entry.Value, sb);
			}
			sb.Append('}');
			return;
		}
		if (value is IEnumerable) {
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value) {
				if (!first) sb.Append(',');
				first = false;
				Write(item, sb);
			}
			sb.Append(']');
			return;
		}
		if (value is float || value is double) {
			double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (double.IsNaN(d) || double.IsInfinity(d)) sb.Append("null");
			else sb.Append(value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
			return;
		}
		if (value is int || value is long || value is short || value is byte || value is sbyte || value is uint || value is ulong || value is ushort || value is decimal) {
			sb.Append(((System.IConvertible)value).ToString(CultureInfo.InvariantCulture));
			return;
		}
		WriteString(value.ToString(), sb);
	}

	static void WriteString(string s, StringBuilder sb) {
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}
}
