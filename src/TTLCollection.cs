/*
 * Keeps TTLData items in a string-keyed dictionary. When autoExpire is set, every Get and Set
 * first drops all expired items; otherwise items leave only through Remove, RemoveAll or
 * RemoveExpired.
 */
using System;
using System.Collections.Generic;

public class TTLCollection<T> where T : class {
	private bool autoExpire = false;
	public TTLCollection(bool autoExpire) {
		this.autoExpire = autoExpire;
	}

	public TTLCollection()
	{
	}
	
	protected Dictionary<string, TTLData<T> > data = new Dictionary<string, TTLData<T> >();
	
	public TTLData<T> Get(string key)
	{
		return Get(key, null);
	}
	
	public TTLData<T> Get(string key, TTLData<T> defaultValue)
	{
		if(autoExpire) RemoveExpired();
		
		// If the key is absent and a non-null default is passed, the default is stored under the
		// key by the Set below.
		TTLData<T> item = defaultValue;
		if(data.ContainsKey(key)) item = data[key];
		
		if(item != null) {
			if(autoExpire && item.expired) {
				Remove(key);
				item = null;
			} else {
				// Re-storing the same item does not call Reset, so its age keeps counting from
				// when it was created or last reset.
				Set(key, item);
			}
		}
		
		return item;
	}
	
	public void Remove(string key) {data.Remove(key);}
	public void RemoveAll() {data.Clear();}
	
	public void RemoveExpired() {
		List<string> found = new List<string>();
		
		foreach (var entry in data) {
			if(entry.Value.expired) {
				found.Add(entry.Key);
			}
		}
		
		found.ForEach(Remove);
	}
	
	public TTLData<T> Set(string key, TTLData<T> item)  {
		if(autoExpire) RemoveExpired();
		
		if(data.ContainsKey(key)) {
			data[key] = item;
		} else {
			data.Add(key, item);
		}
		
		return item;
	}
}

public class TTLData<T> {
	public TTLData(T data) : this(data, 30) {}
	
	public T data;
	
	public double lifespan = 30;//seconds
	/// <summary>
	/// Uses local clock time; Reset restarts the lifespan from now.
	/// </summary>
	protected DateTime lastTime = DateTime.Now;
	
	public TTLData(T data, double lifespan) {
		this.data = data;
		this.lifespan = lifespan;
	}
	
	public double duration { get { return (DateTime.Now - lastTime).TotalSeconds; } }
	public bool expired { get { return duration >= lifespan; } }
	public void Reset() {lastTime = DateTime.Now;}
}
