/*
 * Stores string values by key in one named collection, backed either by files under a Unity cache
 * or persistent folder or by PlayerPrefs. One instance per collection name is kept in a static
 * dictionary, and the first call also creates a helper object that flushes all stores on quit or
 * pause. File writes go into an in-memory cache and a pending-write map and reach disk only when
 * Save runs, while PlayerPrefs writes go straight through. A per-key index of last write times, in
 * seconds, is kept in PlayerPrefs so that age-based deletion works across runs. If a signing key
 * is given, values are base64-encoded and prefixed with a hash that is checked on read.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class FileKeyStore
{
    public enum StorageType
    {
        Cache,
        Persistent,
        PlayerPrefs
    }

    private static FileKeyStoreUnity unityHelper;
    private Dictionary<string, string> cache = new Dictionary<string, string>();
    /// <summary>
    /// Holds values set since the last Save; only file-backed stores use it.
    /// </summary>
    private Dictionary<string, string> pendingWrite = new Dictionary<string, string>();
    /// <summary>
    /// Maps each key to the second count of its last write; it drives Count, Age and Delete(ttl).
    /// </summary>
    private Dictionary<string, int> index = new Dictionary<string, int>();
    
    private static Dictionary<string, FileKeyStore> stores = new Dictionary<string, FileKeyStore>();

    public StorageType storageType { get; private set; }
    public string path { get; private set; }
    public string collection { get; private set; }
    private string signingKey { get; set; }
    
    private FileKeyStore(string _collection, StorageType type, string _signingKey)
    {
        collection = _collection;
        storageType = type;
        switch (type)
        {
            case StorageType.Cache:
                path = Application.temporaryCachePath + "/FileKeyStore/" + collection + "/";
                break;
            case StorageType.Persistent:
                path = Application.persistentDataPath + "/FileKeyStore/" + collection + "/";
                break;
            case StorageType.PlayerPrefs:
                path = collection + "_";
                break;
        }
        signingKey = _signingKey;

        if (type == StorageType.Persistent || type == StorageType.Cache)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning(e.Message);
            }
        }

        //Read index
        var indexStr = PlayerPrefs.GetString(collection + "_index", string.Empty);
        // The index string alternates key and seconds, e.g. "a|100|b|200" gives a=100 and b=200;
        // an empty string splits into one field and yields no pairs.
        var bits = indexStr.Split(new string[] { "|" }, System.StringSplitOptions.None);
        for (var i = 1; i < bits.Length; i += 2)
        {
            var key = bits[i - 1];
            var value = int.Parse(bits[i]);
            index.Add(key, value);
        }

        // Adds files found on disk that the saved index does not list.
        RebuildIndex();
    }

    public static FileKeyStore Get(string collection, StorageType type)
    {
        return Get(collection, type, null);
    }

    public static FileKeyStore Get(string collection, StorageType type, string signingKey)
    {
        if (unityHelper == null)
        {
            unityHelper = new GameObject("FileKeyStoreUnity").AddComponent<FileKeyStoreUnity>();
        }

        FileKeyStore store = null;
        // Stores are keyed by collection name only, so a later call with another type or signing
        // key returns the first store unchanged.
        if (!stores.TryGetValue(collection, out store))
        {
            store = new FileKeyStore(collection, type, signingKey);
            stores.Add(collection, store);
        }
        return store;
    }

    public static void SaveAll()
    {
        foreach (var store in stores.Values)
        {
            store.Save();
        }
    }

    public static void ClearAll()
    {
        foreach (var store in stores.Values)
        {
            store.Clear();
        }
    }

    private void SaveIndex()
    {
        var result = string.Empty;
        foreach (var kvp in index)
        {
            result += (string.IsNullOrEmpty(result) ? string.Empty : "|") + kvp.Key + "|" + kvp.Value;
        }
        PlayerPrefs.SetString(collection + "_index", result);
    }

    public void SetValue(string key, string value)
    {
        if (!index.ContainsKey(key))
        {
            index.Add(key, MongoDate.NowUTC.sec);
        }
        else
        {
            index[key] = MongoDate.NowUTC.sec;
        }
        // The index is written to PlayerPrefs on every set, before the value itself is stored.
        SaveIndex();

        if (storageType == StorageType.PlayerPrefs)
        {
            PlayerPrefs.SetString(path + key, Sign(value));
            return;
        }

        if (!cache.ContainsKey(key))
        {
            cache.Add(key, value);
        }
        else
        {
            cache[key] = value;
        }
        // Only the newest value per key is kept for the next Save.
        if (!pendingWrite.ContainsKey(key))
        {
            pendingWrite.Add(key, value);
        }
        else
        {
            pendingWrite[key] = value;
        }
    }

    public string GetValue(string key, string defaultValue)
    {
        if (storageType == StorageType.PlayerPrefs)
        {
            var result = PlayerPrefs.GetString(path + key, null);
            return string.IsNullOrEmpty(result) ? defaultValue : UnSign(result);
        } 

        string value;
        // A miss is cached too, including the default, so later reads return the same value
        // without touching the disk until the key is deleted or the cache cleared.
        if (!cache.TryGetValue(key, out value))
        {
            value = defaultValue;
            try
            {
                if (File.Exists(path + key))
                {
                    // UnSign yields null when the hash check fails, and the default is used
                    // instead.
                    value = UnSign(File.ReadAllText(path + key)) ?? defaultValue;
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning(e.Message);
            }
            cache.Add(key, value);
        }
        return value;
    }

    public string GetValue(string key)
    {
        var defaultValue = string.Empty;
        return GetValue(key, defaultValue);
    }

    public void DeleteValue(string key)
    {
        index.Remove(key);
        SaveIndex();

        if (storageType == StorageType.PlayerPrefs)
        {
            PlayerPrefs.DeleteKey(path + key);
            return;
        }
        
        if (cache.ContainsKey(key))
        {
            cache.Remove(key);
        }
        if (pendingWrite.ContainsKey(key))
        {
            pendingWrite.Remove(key);
        }
        try
        {
            File.Delete(path + key);
        }
        catch (IOException e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    /// <summary>
    /// Only the read cache is emptied; pending writes and the index stay, so unsaved values are
    /// still written by Save.
    /// </summary>
    public void Clear()
    {
        cache.Clear();
    }

    public void Delete()
    {
        if (storageType == StorageType.PlayerPrefs)
        {
            // Keys are copied first because DeleteValue removes entries from the index being
            // walked.
            var doomed = new List<string>();
			foreach (var key in index.Keys)
			{
                doomed.Add(key);
            }
            doomed.ForEach(DeleteValue);
            return;
        }

        index.Clear();
        SaveIndex();

        // The whole folder is removed and recreated empty, so files not in the index go too.
        try
        {
            Directory.Delete(path, true);
        }
        catch (IOException e)
        {
            Debug.LogWarning(e.Message);
        }
        try
        {
            Directory.CreateDirectory(path);
        }
        catch (IOException e)
        {
            Debug.LogWarning(e.Message);
        }

        cache.Clear();
        pendingWrite.Clear();
    }

    public void RebuildIndex()
    {
        if (storageType == StorageType.PlayerPrefs) return;

        var fileNames = Directory.GetFiles(path);
        foreach (var name in fileNames)
        {
            // The key is the file path with the store's path prefix cut off.
            var key = name.Substring(path.Length);
            if (!index.ContainsKey(key))
            {
                var lastWriteTimeUtc = File.GetLastWriteTimeUtc(name);
                index.Add(key, ((MongoDate)lastWriteTimeUtc).sec);
            }
        }
        SaveIndex();
    }

    public int Count { get { return index.Count; } }
    

    /// <summary>
    /// Seconds since the key was last written, or -1 if the index does not know it.
    /// </summary>
    public int Age(string key)
    {
        if (index.ContainsKey(key))
        {
            return MongoDate.NowUTC.sec - index[key];   
        }
        return -1;
    }

    public List<string> Delete(int ttl)
    {
        // Example: now 1000 and ttl 30 give threshold 970; a key written at 970 is deleted, one at
        // 971 is kept. Keys are gathered first because DeleteValue changes the index.
        var threshold = MongoDate.NowUTC.sec - ttl;
        var removed = new List<string>();
        foreach (var kvp in index)
        {
            if (kvp.Value <= threshold) removed.Add(kvp.Key);
        }
        removed.ForEach(DeleteValue);
        return removed;
    }

    public void Save()
    {
        if (storageType == StorageType.PlayerPrefs)
        {
            PlayerPrefs.Save();
            return;
        }

        foreach (var kvp in pendingWrite)
        {
            try
            {
                File.WriteAllText(path + kvp.Key, Sign(kvp.Value));
            }
            catch (IOException e)
            {
                Debug.LogWarning(e.Message);
            }
        }
        // Cleared after the loop whether or not each write succeeded, so a failed write is not
        // retried.
        pendingWrite.Clear();
    }

    private string Sign(string value)
    {
        if (!string.IsNullOrEmpty(signingKey) && !string.IsNullOrEmpty(value))
        {
            // The signed form is the hash of (base64 text + signing key) followed by the base64
            // text; empty values are left as they are.
            value = value.EncodeTo64();
            value = (value + signingKey).MD5() + value;
        }
        return value;
    }

    private string UnSign(string value)
    {
        if (!string.IsNullOrEmpty(signingKey))
        {
            // The first 32 characters are taken as the hash, so anything of 32 characters or
            // fewer, including empty, reads as null.
            if (string.IsNullOrEmpty(value) || value.Length < 33) return null;
            var hash = value.Substring(0, 32);
            value = value.Substring(32);
            if ((value + signingKey).MD5() == hash)
            {
                value = value.DecodeFrom64();
            }
            else
            {
                return null;
            }
        }
        return value;
    }
}
