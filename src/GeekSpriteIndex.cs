/*
 * Serializable sprite-catalog types plus a ScriptableObject index that holds them. A
 * GeekSpriteReference stores only two ID strings and resolves them on every property read. It
 * finds the collection through GeekSpriteIndex.GetCollection, then the sprite through GetSprite,
 * then the sprite's QuadData. Each static index call loads the asset through Resources.Load and
 * scans its collections list again.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GeekSpriteReference {
	public string textureGUID = string.Empty;
	public string collectionGUID = string.Empty;
	public GeekSpriteReference(string collectionID, string textureID) {
		collectionGUID = collectionID;
		textureGUID = textureID;
	}

	/// <summary>
	/// Throws when the collection does not resolve, so call IsValid first.
	/// </summary>
	public GeekSpriteData sprite {
		get {
			return collection.GetSprite(textureGUID);
		}
	}

	public GeekSpriteCollection collection {
		get {
			return GeekSpriteIndex.GetCollection(collectionGUID);
		}
	}

	public QuadData data {
		get { return sprite.data; }
	}

	/// <summary>
	/// Empty IDs fail before any lookup; otherwise both the collection and the sprite must resolve.
	/// </summary>
	public bool IsValid () {
		if(string.IsNullOrEmpty(collectionGUID))
			return false;
		if(string.IsNullOrEmpty(textureGUID))
			return false;
		return collection != null && sprite != null;
	}

	public override string ToString ()
	{
		return string.Format ("[GeekSpriteReference: collectionGUID={0} textureGUID={1}]", collectionGUID, textureGUID);
	}
}

[System.Serializable]
public class AnimatedGeekSpriteReference : GeekSpriteReference {
	/// <summary>
	/// The per-frame config that AnimatedGeekSprite passes to SwapSprite together with the frame.
	/// </summary>
	public SpriteConfigData config = new SpriteConfigData();

	public AnimatedGeekSpriteReference (string collectionGUID, string textureGUID) : base (collectionGUID, textureGUID) {}
}

[System.Serializable]
public class GeekSpriteAnimation {
	public string name = "Unknown";
	public List<AnimatedGeekSpriteReference> sprites = new List<AnimatedGeekSpriteReference> ();
	/// <summary>
	/// Frames per second before AnimatedGeekSprite applies its speedMulti.
	/// </summary>
	public float frameRate = 30;
}

[System.Serializable]
public class GeekSpriteCollection {
	public string niceName;
	public string managerGUID;
	public string defaultMaterialPrefabName;
	public List<GeekSpriteData> sprites = new List<GeekSpriteData> ();
	public List<GeekSpriteAnimation> animations = new List<GeekSpriteAnimation> ();

	public Material LoadMaterial () {
		// The "as" cast yields null when the resource is missing or is not a Material.
		return Resources.Load(defaultMaterialPrefabName) as Material;
	}

	public GeekSpriteData GetSprite (string id) {
		for (int i = 0; i < sprites.Count; i++) {
			// Accepts either a texture GUID or a sprite name; the first match in list order wins.
			if(sprites[i].textureGUID == id || sprites[i].name == id) {
				return sprites[i];
			}
		}
		return null;
	}
}

[System.Serializable]
public class GeekSpriteData {
	public QuadData data;
	public string textureGUID;
	public string name;
	public int textureWidth;
	public int textureHeight;

	public GeekSpriteData (QuadData data, string name, string textureGUID, int textureWidth, int textureHeight) {
		this.data = data;
		this.name = name;
		this.textureGUID = textureGUID;
		this.textureWidth = textureWidth;
		this.textureHeight = textureHeight;
	}
}

public class GeekSpriteIndex : ScriptableObject {

	/// <summary>
	/// The editor path of the asset that GetInstance loads as "GeekSprites" from Resources.
	/// </summary>
	public const string indexPath = "Assets/Resources/GeekSprites.asset";

	public List<GeekSpriteCollection> collections = new  List<GeekSpriteCollection> ();

	/// <summary>
	/// Parallel arrays: names[i] and guids[i] describe the same collection.
	/// </summary>
	public class CollectionNames {
		public string[] names;
		public string[] guids;
	}
		
	public static CollectionNames GetCollections () {
		GeekSpriteIndex main = GetInstance();
		CollectionNames names = new CollectionNames();
		names.guids = new string[main.collections.Count];
		names.names = new string[main.collections.Count];
		for (int i=0; i<names.guids.Length; i++) {
			names.names[i] = main.collections[i].niceName;
			names.guids[i] = main.collections[i].managerGUID;
		}
		return names;
	}

	public static GeekSpriteReference GetDefault () {
		// Returns null when there is no collection or the first collection has no sprites;
		// otherwise returns a reference to that first sprite.
		if(GetInstance().collections.Count==0)
			return null;
		if(GetInstance().collections[0].sprites.Count==0)
			return null;

		return new GeekSpriteReference(GetInstance().collections[0].managerGUID, GetInstance().collections[0].sprites[0].textureGUID);
	}

	public static GeekSpriteCollection GetCollection(string name) {
		for (int i=0; i<GetInstance().collections.Count; i++) {
			// Matches on managerGUID or niceName, so a reference's collectionGUID may hold either.
			if(GetInstance().collections[i].managerGUID==name || GetInstance().collections[i].niceName==name) {
				return GetInstance().collections[i];
			}
		}
		return null;
	}

	public static GeekSpriteIndex GetInstance () {
		// Loaded on every call; null if the asset is missing or is not a GeekSpriteIndex.
		GeekSpriteIndex instance = Resources.Load("GeekSprites") as GeekSpriteIndex;
		return instance;
	}
}
