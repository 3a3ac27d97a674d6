/*
 * Holds inspector settings for building a sprite atlas: source textures, the output atlas and
 * material, output sizes, vertex scale and padding. Each TextureSize value equals the edge length
 * in pixels.
 */
using UnityEngine;

public class GeekSpriteManager : MonoBehaviour {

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

	public bool exportAsResource;
	public System.Collections.Generic.List<TextureSize> additionalOutputQualitys;
	public Texture2D[] textures;
	public Texture2D atlas;
	public Material material;
	public bool readWriteEnabled;
	public bool enableMipmaps;
	public float vertexScale = 0.002f;
	public int padding = 5;
	public TextureSize atlasSize = TextureSize.Size_2048;
}
