/*
 * Serializable per-build configuration: game identity, version numbers and keys for each
 * third-party network per store, plus texture settings. The store-neutral properties after the
 * fields return the Android variant, and each settings class with IsValid reports whether its
 * required fields are filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildPack
{
	public string gameName;
	public string name;
	public string version;
	public int bundleVersion;
	public string GCMSenderId;
	public string androidPublicKey;
	public string projectKey;
	public string ouyaDevId;
	public PlayhavenSettings playhaven;
	public UrbanAirShipSettings urbanAirship;

	// Network settings
	public TapJoySettings tapjoyAndroid;
	public TapJoySettings tapjoyAmazon;
	public TapJoySettings tapjoyIOS;

	/// <summary>
	/// Holds only a key and a secret, and has no IsValid check like the network settings.
	/// </summary>
	public FAADSettings faad;

	public ChartboostSettings chartboostAmazon;
	public ChartboostSettings chartboostAndroid;
	public ChartboostSettings chartboostIOS;

	public FlurrySettings flurryAmazon;
	public FlurrySettings flurryAndroid;
	public FlurrySettings flurryIOS;

	public SponsorPaySettings sponsorPayAmazon;
	public SponsorPaySettings sponsorPayAndroid;
	public SponsorPaySettings sponsorPayIOS;

	public VungleSettings vungleAmazon;
	public VungleSettings vungleAndroid;
	public VungleSettings vungleIOS;

	public AdColonySettings adColonyAmazon;
	public AdColonySettings adColonyAndroid;
	public AdColonySettings adColonyIOS;

	public FacebookSettings facebook;

	public DallenexSettings dallenex;

	[HideInInspector]
	public List< TextureSetting > textures;


	/// <summary>
	/// Returns tapjoyAndroid regardless of build target; the Amazon and iOS entries are reached
	/// only through their own fields.
	/// </summary>
	public TapJoySettings tapjoy
	{
		get { return tapjoyAndroid; }
	}

	public ChartboostSettings chartboost
	{
		get { return chartboostAndroid; }
	}

	public FlurrySettings flurry
	{
		get { return flurryAndroid; }
	}

	public SponsorPaySettings sponsorPay
	{
		get { return sponsorPayAndroid; }
	}

	public VungleSettings vungle
	{
		get { return vungleAndroid; }
	}

	public AdColonySettings adColony
	{
		get { return adColonyAndroid; }
	}
}

[Serializable]
public class ChartboostSettings
{
	public string appID;
	public string appSignature;

	/// <summary>
	/// Both appID and appSignature must be non-empty; a null string counts as empty.
	/// </summary>
	public bool IsValid()
	{
		return ! string.IsNullOrEmpty (appID) && ! string.IsNullOrEmpty (appSignature);
	}
}

[Serializable]
public class FlurrySettings
{
	public string appKey;

	public bool IsValid()
	{
		return ! string.IsNullOrEmpty (appKey);
	}
}

[Serializable]
public class SponsorPaySettings
{
	public string appId;
	public string securityToken;

	public bool IsValid()
	{
		return ! string.IsNullOrEmpty( appId ) && ! string.IsNullOrEmpty( securityToken );
	}
}

[Serializable]
public class VungleSettings
{
	public string appId;

	public bool IsValid()
	{
		return ! string.IsNullOrEmpty( appId );
	}
}

[Serializable]
public class AdColonySettings
{
	public string appId;
	public string[] zones;

	/// <summary>
	/// Needs a non-empty appId and at least one zone.
	/// </summary>
	public bool IsValid()
	{
		return ! string.IsNullOrEmpty( appId ) && zones.Length > 0;
	}
}

[Serializable]
public class FAADSettings
{
	public String key;
	
	public String secret;
}

[Serializable]
public class FacebookSettings
{
	public String appID;
}

[Serializable]
public class DallenexSettings
{
	public String key;
	public int projectId;
	public int instanceId;
}

[Serializable]
public class PlayhavenSettings
{
	public String token;

	public String secret;
}

[Serializable]
public class TapJoySettings
{
	public string applicationId;
	public string secretKey;
	/// <summary>
	/// Defaults to -1; IsValid does not look at it.
	/// </summary>
	public int gameId = -1;

	public bool IsValid()
	{
		return ! string.IsNullOrEmpty (applicationId) && ! string.IsNullOrEmpty (secretKey);
	}
}

[Serializable]
public class UrbanAirShipSettings
{
	public string appKey;
	public string appSecret;
}

[Serializable]
public class TextureSetting {

	public Texture2D texture;
	public TextureSize size;
	/// <summary>
	/// Inside this class the type name resolves to the nested TextureFormat enum, not
	/// UnityEngine.TextureFormat.
	/// </summary>
	public TextureFormat format;

	/// <summary>
	/// Members run from 32 to 2048 pixels, each step doubling.
	/// </summary>
	public enum TextureSize
	{
		Size_32,
		Size_64,
		Size_128,
		Size_256,
		Size_512,
		Size_1024,
		Size_2048
	}

	public enum TextureFormat
	{
		COMPRESSED,
		UNCOMPRESSED,
		UNCOMPRESSED_16
	}

	/// <summary>
	/// Only the exact values 32, 64, 128, 256, 512, 1024 and 2048 change size; any other value,
	/// such as 100, leaves the current size.
	/// </summary>
	public void SetSize( int newSize )
	{
		if ( newSize == 32 )
		{
			size = TextureSize.Size_32;
		}
		
		if ( newSize == 64 )
		{
			size = TextureSize.Size_64;
		}
		
		if ( newSize == 128 )
		{
			size = TextureSize.Size_128;
		}
		
		if ( newSize == 256 )
		{
			size = TextureSize.Size_256;
		}
		
		if ( newSize == 512 )
		{
			size = TextureSize.Size_512;
		}
		
		if ( newSize == 1024 )
		{
			size = TextureSize.Size_1024;
		}
		
		if ( newSize == 2048 )
		{
			size = TextureSize.Size_2048;
		}
	}

	/// <summary>
	/// Maps the enum back to pixels; Size_2048 and any value not listed above return 2048.
	/// </summary>
	public int GetSize()
	{
		if ( size == TextureSize.Size_32)
		{
			return 32;
		}
		
		if ( size == TextureSize.Size_64)
		{
			return 64;
		}
		
		if ( size == TextureSize.Size_128)
		{
			return 128;
		}
		
		if ( size == TextureSize.Size_256)
		{
			return 256;
		}
		
		if ( size == TextureSize.Size_512)
		{
			return 512;
		}
		
		if ( size == TextureSize.Size_1024)
		{
			return 1024;
		}

		// TextureSize.Size_2048
		return 2048;
	}
}
