/*
 * Keeps a list of source textures with a parallel array of UV rectangles used to look them up. Add
 * and Remove edit the list and then call CreateAtlas, which drops null entries and sorts the rest
 * by name. A texture's index can therefore change after either call.
 */
using UnityEngine;

public class ComplexSpriteAtlas : MonoBehaviour {

	/// <summary>
	/// Each value equals the edge length in pixels, which largestOutput reads back.
	/// </summary>
	public enum TextureSize {
		Size_32 = 32,
		Size_64 = 64,
		Size_128 = 128,
		Size_256 = 256,
		Size_512 = 512,
		Size_1024 = 1024,
		Size_2048 = 2048,
		Size_4096 = 4096,
	}

	[HideInInspector]
	public Texture2D[] textures;
	public Texture2D atlas;
	public Material material;
	public TextureSize atlasSize = TextureSize.Size_2048;
	public int largestOutput {
		get { return (int)atlasSize; }
	}
	[HideInInspector]
	public Rect[] offsets;
	public bool readWriteEnabled;
	public bool enableMipmaps;
	public bool exportAsResource;

	public Rect Offset(Texture2D texture) {
		// offsets[i] belongs to textures[i]; a texture not in the list maps to the full 0..1
		// rectangle.
		for (int i=0; i<textures.Length; i++) {
			if(textures[i]==texture)
				return offsets[i];
		}
		return new Rect(0,0,1,1);
	}

	public bool Remove(Texture2D texture) {
		for (int i=0; i<textures.Length; i++) {
			if(textures[i]==texture) {
				// The entry is nulled here and then removed from the array by Clean inside
				// CreateAtlas.
				textures[i]=null;
				CreateAtlas();
				return true;
			}
		}
		return false;
	}

	public bool Add(Texture2D texture) {
		System.Collections.Generic.List<Texture2D> list = new System.Collections.Generic.List<Texture2D>();
		list.AddRange(textures);
		// A texture that is already present is not added again, and the call returns false.
		if(list.Contains(texture))
			return false;
		list.Add(texture);
		textures=list.ToArray();
		CreateAtlas();
		return true;
	}

	private void Clean () {
		System.Collections.Generic.List<Texture2D> list = new System.Collections.Generic.List<Texture2D>();
		for (int i=0; i<textures.Length; i++) {
			if(textures[i]!=null)
				list.Add(textures[i]);
		}

		list.Sort(delegate(Texture2D x, Texture2D y) {
			// Name order decides each texture's final position in the array.
			return x.name.CompareTo(y.name);
		});

		textures = list.ToArray();
	}

	[ContextMenu("Create Atlas")]
	public void CreateAtlas () {
		Clean ();
	}

}
