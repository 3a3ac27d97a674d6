using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One JSON object as the server sends it and the client stores it, kept as a Newtonsoft JObject.
/// Values are read with Get: a missing key, a null, or a value that does not convert leaves the
/// ref value as it was and gives false. Values are written with Put.
/// </summary>
public class JSONWrapper : IJSONEncodable, IJSONEntity
{
	/// <summary>
	/// Makes the empty entity for a list item whose "__type" is the factory's key (see GetList).
	/// </summary>
	public delegate IJSONEntity GetDefaultEntity ();

	private const string TypeKey = "__type";

	public JObject data { get; private set; }

	public JSONWrapper ()
	{
		data = new JObject ();
	}

	/// <summary>
	/// Parses a JSON object; null, empty or invalid text, or text that is not an object, gives an empty one.
	/// </summary>
	public JSONWrapper (string json)
	{
		try {
			data = Parse (json) as JObject;
		} catch (JsonException) {
		}
		if (data == null)
			data = new JObject ();
	}

	private JSONWrapper (JObject data)
	{
		this.data = data;
	}

	public static implicit operator JSONWrapper (string json)
	{
		return new JSONWrapper (json);
	}

	#region Get

	/// <summary>
	/// Reads a string, number, bool or enum (numbers and bools may be stored as strings, enums as
	/// names or numbers), a MongoDate (always a new one), or an entity: a JSONWrapper or any class
	/// with PopulateFromJSON (JSONWrapper), populated in place, or made when the ref value is null.
	/// </summary>
	public bool Get<T> (string key, ref T value)
	{
		// Starts from the caller's value so an entity is populated in place. On failure the ref
		// value is never assigned.
		object result = value;
		if (!Read (Token (key), typeof(T), ref result))
			return false;
		value = (T)result;
		return true;
	}

	/// <summary>
	/// Populates the given entity in place.
	/// </summary>
	public bool Get<T> (string key, T value) where T : class
	{
		return Get (key, ref value);
	}

	public bool Get (string key, out bool value)
	{
		value = false;
		return Get<bool> (key, ref value);
	}

	/// <summary>
	/// Reads a value, or gives default(T) (null for entities and dates) when there is none.
	/// </summary>
	public T Get<T> (string key)
	{
		T value = default (T);
		Get (key, ref value);
		return value;
	}

	/// <summary>
	/// Reads an array (or the values of an object) into a new list that replaces the ref value;
	/// items that do not convert are left out.
	/// </summary>
	public bool Get<T> (string key, ref List<T> value)
	{
		// Always builds a new list and replaces the ref list only on success. It never appends to
		// the old one.
		List<T> list = (List<T>)ReadList (Token (key), typeof(T), null, new List<T> ());
		if (list == null)
			return false;
		value = list;
		return true;
	}

	public string GetString (string key, string defaultValue)
	{
		Get (key, ref defaultValue);
		return defaultValue;
	}

	public int GetInt (string key)
	{
		return GetInt (key, 0);
	}

	public int GetInt (string key, int defaultValue)
	{
		Get (key, ref defaultValue);
		return defaultValue;
	}

	public bool GetBool (string key, bool defaultValue)
	{
		Get (key, ref defaultValue);
		return defaultValue;
	}

	public T GetEnum<T> (string key, T defaultValue) where T : struct, Enum
	{
		Get (key, ref defaultValue);
		return defaultValue;
	}

	public bool GetEnumList<T> (string key, ref List<T> value) where T : struct, Enum
	{
		return Get (key, ref value);
	}

	/// <summary>
	/// Reads a list of entities, each made by the factory keyed by its "__type" (else by the one
	/// keyed string.Empty); an item with no factory, or whose entity is not a T, is left out.
	/// Gives an empty list when there is none.
	/// </summary>
	public List<T> GetList<T> (string key, Dictionary<string, GetDefaultEntity> factories)
	{
		return (List<T>)ReadList (Token (key), typeof(T), factories, new List<T> ()) ?? new List<T> ();
	}

	/// <summary>
	/// GetList for a caller that does not name T: the result becomes the List&lt;T&gt; it is assigned to.
	/// </summary>
	public dynamic GetList (string key, Dictionary<string, GetDefaultEntity> factories)
	{
		return new UntypedList (Token (key), factories);
	}

	/// <summary>
	/// Reads an object as a dictionary (an empty array as an empty one), or gives null when there is none.
	/// </summary>
	public Dictionary<string, T> GetDictionary<T> (string key)
	{
		JObject obj = AsObject (Token (key));
		if (obj == null)
			return null;
		Dictionary<string, T> dictionary = new Dictionary<string, T> ();
		foreach (JProperty property in obj.Properties ()) {
			object value = null;
			if (Read (property.Value, typeof(T), ref value))
				dictionary [property.Name] = (T)value;
		}
		return dictionary;
	}

	#endregion

	#region Put

	/// <summary>
	/// Writes null, a string, number or bool, an IJSONEncodable or JSONWrapper (a copy of the object
	/// it encodes to, as it is now), or a list of these.
	/// </summary>
	public void Put (string key, object value)
	{
		data [key] = ToToken (value);
	}

	public void Put<T> (string key, List<T> value)
	{
		data [key] = ToToken (value);
	}

	#endregion

	public string ConvertToJSON ()
	{
		return data.ToString (Formatting.None);
	}

	public override string ToString ()
	{
		return ConvertToJSON ();
	}

	public void PopulateFromJSON (JSONWrapper json)
	{
		// Shares the other wrapper's JObject without copying, so changes through either wrapper
		// show in both.
		data = json.data;
	}

	#region Conversion

	private static JToken Parse (string json)
	{
		if (string.IsNullOrEmpty (json))
			return null;
		using (JsonTextReader reader = new JsonTextReader (new StringReader (json))) {
			// Keeps date-like strings as strings. Without this they would parse as DateTime, and
			// Get<string> would return them reformatted.
			reader.DateParseHandling = DateParseHandling.None;
			return JToken.ReadFrom (reader);
		}
	}

	private JToken Token (string key)
	{
		JToken token;
		data.TryGetValue (key, out token);
		return token;
	}

	/// <summary>
	/// An object, or an empty array (as the server writes an empty object) as an empty object.
	/// </summary>
	private static JObject AsObject (JToken token)
	{
		JArray array = token as JArray;
		return array != null && array.Count == 0 ? new JObject () : token as JObject;
	}

	private static bool Read (JToken token, Type type, ref object value)
	{
		if (token == null || token.Type == JTokenType.Null)
			return false;
		if (token is JValue)
			return ReadValue (((JValue)token).Value, type, ref value);
		// A non-scalar token read as string gives its compact JSON text, e.g. {"a":1}.
		if (type == typeof(string)) {
			value = token.ToString (Formatting.None);
			return true;
		}
		JObject obj = AsObject (token);
		MethodInfo populate = type.GetMethod ("PopulateFromJSON", new Type[] { typeof(JSONWrapper) });
		// The target needs PopulateFromJSON(JSONWrapper) or must implement IJSONEntity. Any other
		// class, or a token that is not an object, is a miss.
		if (obj == null || (populate == null && !typeof(IJSONEntity).IsAssignableFrom (type)))
			return false;
		// A MongoDate is always made new, even when the ref value holds one.
		if (value == null || type == typeof(MongoDate))
			value = Activator.CreateInstance (type);
		JSONWrapper json = new JSONWrapper (obj);
		if (value is IJSONEntity)
			((IJSONEntity)value).PopulateFromJSON (json);
		else
			populate.Invoke (value, BindingFlags.DoNotWrapExceptions, null, new object[] { json }, null);
		return true;
	}

	private static bool ReadValue (object raw, Type type, ref object value)
	{
		CultureInfo invariant = CultureInfo.InvariantCulture;
		string text = raw as string;
		try {
			if (type.IsEnum)
				value = text != null ? Enum.Parse (type, text, true) : Enum.ToObject (type, Convert.ToInt64 (raw, invariant));
			else if (type == typeof(bool) && text != null)
				value = text == "1" || (text != "0" && bool.Parse (text));
			else if (type == typeof(bool))
				value = Convert.ToDecimal (raw, invariant) != 0;
			else if (text != null && type != typeof(string))
				value = Convert.ChangeType (decimal.Parse (text, NumberStyles.Float, invariant), type, invariant);
			else
				value = Convert.ChangeType (raw, type, invariant);
			return true;
		} catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) {
			return false;
		}
	}

	private static IList ReadList (JToken token, Type type, Dictionary<string, GetDefaultEntity> factories, IList list)
	{
		// An object's property values are read as list items, in property order.
		IEnumerable<JToken> items = token is JObject ? ((JObject)token).PropertyValues () : token as JArray;
		if (items == null)
			return null;
		foreach (JToken item in items) {
			object value = null;
			if (factories != null) {
				GetDefaultEntity factory;
				// An item with no "__type" uses the string.Empty factory.
				string typeName = item is JObject ? (string)item [TypeKey] ?? string.Empty : string.Empty;
				if (!factories.TryGetValue (typeName, out factory) && !factories.TryGetValue (string.Empty, out factory))
					continue;
				value = factory ();
				// The factory's entity must be a T. Read then populates that instance in place.
				if (!type.IsInstanceOfType (value))
					continue;
			}
			if (Read (item, type, ref value))
				list.Add (value);
		}
		return list;
	}

	private static JToken ToToken (object value)
	{
		if (value == null)
			return JValue.CreateNull ();
		// Checked before IJSONEncodable because JSONWrapper is one too. DeepClone keeps later
		// changes to either side apart.
		if (value is JSONWrapper)
			return ((JSONWrapper)value).data.DeepClone ();
		// The encoded text is parsed again, so the stored token is a snapshot. Text that parses to
		// nothing is stored as null.
		if (value is IJSONEncodable)
			return Parse (((IJSONEncodable)value).ConvertToJSON ()) ?? JValue.CreateNull ();
		// A string is IEnumerable, so it must be caught here before the list branch.
		if (value is string || !(value is IEnumerable))
			return new JValue (value);
		JArray array = new JArray ();
		foreach (object item in (IEnumerable)value)
			array.Add (ToToken (item));
		return array;
	}

	/// <summary>
	/// The result of the untyped GetList.
	/// </summary>
	private class UntypedList : DynamicObject
	{
		private readonly JToken token;
		private readonly Dictionary<string, GetDefaultEntity> factories;

		public UntypedList (JToken token, Dictionary<string, GetDefaultEntity> factories)
		{
			this.token = token;
			this.factories = factories;
		}

		public override bool TryConvert (ConvertBinder binder, out object result)
		{
			// binder.Type must be a List<T> with a parameterless constructor. When the key is
			// missing or not a list, the result is that empty list.
			IList list = (IList)Activator.CreateInstance (binder.Type);
			result = ReadList (token, binder.Type.GetGenericArguments () [0], factories, list) ?? list;
			return true;
		}
	}

	#endregion
}

public static class JSONWrapperDataExtensions
{
	/// <summary>
	/// Whether the object has the key (as in json.data.Contains ("result")).
	/// </summary>
	public static bool Contains (this JObject data, string key)
	{
		// Lets callers keep writing data.Contains(key) on the JObject.
		return data.ContainsKey (key);
	}
}
