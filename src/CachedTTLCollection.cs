/*
 * Keeps JSON-encodable items with a time-to-live, both in memory and in a cache-type FileKeyStore
 * named by storageName. Each item is wrapped with the time it was stored and its lifespan. Get and
 * Set first purge stale entries from the store, using its write-time index, and from memory. They
 * then look the key up in memory and fall back to the store. An entry found expired on lookup is
 * removed and reported as missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CachedTTLCollection<T> where T : class, IJSONEntity, IJSONEncodable, new()
{
	private bool isLoaded = false;
	private readonly string storageName; 
	private readonly int ttl;
	private Dictionary<string, JSONTTLData<T>> data = new Dictionary<string, JSONTTLData<T>>();

	public CachedTTLCollection(string storageName, int ttl)
	{
	    this.storageName = storageName;
		this.ttl = ttl;
	}

	/// <summary>
	/// Looked up on every access; FileKeyStore.Get hands back the same store for the same name, so
	/// no new store is built each time.
	/// </summary>
	public FileKeyStore keyStore { get { return FileKeyStore.Get(storageName, FileKeyStore.StorageType.Cache); } }

    /// <summary>
    /// Reads memory first and then the stored JSON; an item read from the store is returned but not
    /// put into the in-memory dictionary.
    /// </summary>
    private JSONTTLData<T> Current(string key)
	{
		JSONTTLData<T> item = null;
		if (!data.TryGetValue(key, out item))
        {
            var json = keyStore.GetValue(key, null);
            if (!string.IsNullOrEmpty(json))
            {
                item = new JSONTTLData<T>();
                item.PopulateFromJSON(new JSONWrapper(json));
            }
        }
        if (item != null && item.expired)
        {
			Remove(key);
            item = null;
        }
		return item;
    }

	public T Get(string key)
	{
		RemoveExpired();
		var item = Current(key);
		return item == null ? null : item.data;
	}	

    public void Set(string key, T item)
	{
		RemoveExpired();

		var current = Current(key);
		if (current != null)
        {
            Remove(key);
        }

        // A fresh wrapper restarts the clock: lastTime is now and lifeSpan is this collection's
        // ttl.
        current = new JSONTTLData<T>(key, item) { lifeSpan = ttl };
		keyStore.SetValue(key, current.ConvertToJSON());
		data.Add(key, current);
	}

	public void Remove(string key)
	{
        if (data.ContainsKey(key))
        {
			data.Remove(key);
			keyStore.DeleteValue(key);
		}
	}

	private void RemoveExpired()
	{
		// The store deletes and returns keys whose index time is ttl or more seconds old;
		// in-memory entries that report expired are added, and each key is then removed from
		// memory and store.
		var removed = keyStore.Delete(ttl);
		foreach (var kvp in data)
		{
            if (kvp.Value.expired && !removed.Contains(kvp.Key))
			{
                removed.Add(kvp.Key);
			}
		}
		removed.ForEach(Remove);
	}

	private class JSONTTLData<T> : IJSONEncodable, IJSONEntity where T : IJSONEntity, IJSONEncodable, new()
	{
        public JSONTTLData() : this(string.Empty, default(T)){}

		public int lifeSpan = 30;//seconds
		protected MongoDate lastTime = MongoDate.NowUTC;
		
		public JSONTTLData(string key, T data)
		{
			this.key = key;
			this.data = data;
		}

		public string key { get; private set; }
		public T data { get; private set; }
		
		public double duration { get { return (MongoDate.NowUTC - lastTime).sec; } }
		/// <summary>
		/// Example: with lifeSpan 30 and lastTime 30 seconds ago, duration is 30 and the item is
		/// expired; JSON without lifeSpan reads as 0, so such an item is expired at once.
		/// </summary>
		public bool expired { get { return duration >= lifeSpan; } }
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			lastTime = json.Get<MongoDate>("lastTime");
			lifeSpan = json.GetInt("lifeSpan", 0);
			data = json.Get<T>("data");
            key = json.GetString("key", key);
		}

		public string ConvertToJSON()
		{
            var json = new JSONWrapper();
			json.Put("lastTime", lastTime);
			json.Put("lifeSpan", lifeSpan);
			json.Put("data", data);
            json.Put("key", key);

			return json.ToString();
		}	
	}	
}
