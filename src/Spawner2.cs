/*
 * Object pooling: each ObjectCache pre-instantiates cacheSize inactive copies of a prefab and
 * hands them out round-robin, and Spawner2 is the static registry whose Spawn and Destroy2
 * activate and deactivate pooled copies instead of creating and destroying them. AddToCache
 * registers prefabs by name, and CreateCache must run afterwards to build the pools and the
 * activeCachedObjects table that Spawn and Destroy2 use. Prefabs without a cache are instantiated
 * and destroyed normally.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

[Serializable]
public class ObjectCache
{
    public GameObject prefab;
    GameObject[] objects;
    int cacheIndex = 0;
    public int cacheSize = 10;

    public void Initialize(GameObject parent)
    {
        objects = new GameObject[cacheSize];
        for (int numObjects = 0; numObjects < cacheSize; numObjects++)
        {
            objects[numObjects] = GameObject.Instantiate(prefab) as GameObject;
            objects[numObjects].transform.parent = parent.transform;
            objects[numObjects].SetActive(false);
            // Instantiate names copies like Bullet(Clone), so this yields Bullet(Clone)0,
            // Bullet(Clone)1 and so on.
            objects[numObjects].name += numObjects;
        }
    }
    
    public GameObject[] GetObjects()
    {
        return objects;
    }

    public GameObject GetNextObjectInCache()
    {
        GameObject cachedObject = null;
        
        // Scans at most cacheSize slots from cacheIndex for an inactive copy, leaving cacheIndex
        // on the slot found.
        for (int numObjects = 0; numObjects < cacheSize; numObjects++)
        {
            cachedObject = objects[cacheIndex];
            
            if (!cachedObject.activeInHierarchy)
            {
                break;
            }
            
            cacheIndex = (cacheIndex + 1) % cacheSize;
        }
        
        // When every copy is active, the last slot read is taken back through Destroy2,
        // deactivated and reparented, before reuse.
        if (cachedObject.activeInHierarchy)
        {
            Spawner2.Destroy2(cachedObject);
        }

        // Moves past the returned slot; e.g. size 3, cacheIndex 0, all active: slots 0, 1, 2 are
        // read, copy 2 is returned and cacheIndex ends at 1.
        cacheIndex = (cacheIndex + 1) % cacheSize;
        return cachedObject;
    }
}

public class Spawner2 : MonoBehaviour
{
	public List<ObjectCache> caches = new List<ObjectCache>();
	public bool isAutoCreate = true;
    public GameObject originalsFolder;

	/// <summary>
	/// Maps a prefab name without the (Clone) suffix to the prefab registered through AddToCache;
	/// SpawnByName looks names up here.
	/// </summary>
	Hashtable nameDict = new Hashtable ();
    /// <summary>
    /// Every pooled object ever spawned becomes a key, true while out and false once Destroy2
    /// returns it; keys are never removed.
    /// </summary>
    public Hashtable activeCachedObjects;
	/// <summary>
	/// Set by the most recent Awake; the static Spawn, SpawnByName and Destroy2 all go through it.
	/// </summary>
	static public Spawner2 spawner;

    ObjectCache debugCache;
	
	// Use this for initialization
	void Awake () {
		spawner = this;
	}

    public void CreateCache() 
    {
		int totalItems = 0;
        for (int a = 0; a < caches.Count; a ++)
        {
            caches[a].Initialize(this.gameObject);
			totalItems += caches [a].cacheSize;
        }

        // Capacity is the summed cache sizes, one slot per pooled object.
        activeCachedObjects = new Hashtable(totalItems);
    }

    public void AddToCache(GameObject prefab, int amount)
    {
        AddToCache(prefab, amount, false);
    }

    public void AddToCache(GameObject prefab, int amount, bool isPrefab)
    {
        string prefabName = prefab.name;
        // Strips the 7-character (Clone) suffix so clones and originals share one key, and renames
        // the object to match.
        if (prefabName.EndsWith("(Clone)"))
        {
            prefabName = prefabName.Substring(0, prefabName.Length - 7);
        }

        prefab.name = prefabName;

        // A repeat name only grows cacheSize of the matching cache; the prefab passed in is not
        // stored, and the size is read when Initialize allocates the pool.
        if (nameDict.ContainsKey(prefabName))
        {
            caches.Find(delegate(ObjectCache obj) { return obj.prefab.name == prefabName; }).cacheSize += amount;
            return;
        }

        nameDict.Add(prefabName, prefab);
        caches.Add(new ObjectCache() { prefab = prefab, cacheSize = amount });

        RepeatThisTimed repeat = prefab.GetComponent<RepeatThisTimed>();

        if (repeat)
        {
            repeat.Cancel();
        }
        
        // Scene objects, isPrefab false, become hidden templates under originalsFolder so only
        // their pooled copies appear.
        if (!isPrefab)
        {
            prefab.transform.parent = originalsFolder.transform;
            prefab.SetActive(false);
        }
    }
	
	static public GameObject SpawnByName(string prefabName, Vector3 position, Quaternion rotation)
	{
		if (spawner == null || !spawner.nameDict.ContainsKey (prefabName)) 
        {
			return null;		
		}

		return Spawn(spawner.nameDict[prefabName] as GameObject, position, rotation);
	}

	static public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) 
	{
		ObjectCache cache = null;

        if (spawner)
        {
			// There is no break, so if several caches share the prefab the last match wins.
			for (int a = 0; a < spawner.caches.Count; a ++)
			{
				if (spawner.caches[a].prefab == prefab)
				{
					cache = spawner.caches[a];
				}
			}
        }

		// Uncached prefabs fall back to plain instantiation; they never enter activeCachedObjects,
		// so Destroy2 later destroys them outright.
		if (cache == null && prefab != null)
        {
            return GameObject.Instantiate(prefab, position, rotation) as GameObject;
        }

		GameObject go = cache.GetNextObjectInCache();

		go.transform.position = position;
		go.transform.rotation = rotation;
		
		go.SetActive(true);
		
		spawner.activeCachedObjects[go] = true;
		
		return go;
    }
	
	static public void Destroy2(GameObject objectToDestroy)
    {
        if (objectToDestroy == null) { return; }
        
        // Pooled objects go back under the spawner, inactive and flagged false, where
        // GetNextObjectInCache can find them again.
        if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
        {
            objectToDestroy.transform.parent = spawner.transform;
            objectToDestroy.SetActive(false);
            spawner.activeCachedObjects[objectToDestroy] = false;
        }
        else
        {
            GameObject.Destroy(objectToDestroy);
        }
	}
}
