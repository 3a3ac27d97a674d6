/*
 * A central palette of shared colours for hex tiles, UI states, lighting, fog, water and rarity.
 * All fields are public static and not readonly, so any code can reassign one and every later
 * reader sees the change. Color32 fields take byte channels from 0 to 255. Color fields take float
 * channels, normally from 0 to 1.
 */
using UnityEngine;

public class GameColours
{
	/// <summary>
	/// The fourth byte is alpha, so HEX_EMPTY at 0x3C is about 24 percent opaque (60/255), while
	/// HEX_WHITE at 0xFF is fully opaque.
	/// </summary>
	public static Color32 HEX_HIGHLIGHTED = new Color32(0xFF, 0xC8, 0x00, 0xBE);
	public static Color32 HEX_OCCUPIED = new Color32(0xFF, 0xFF, 0xFF, 0x19);
	public static Color32 HEX_EMPTY2 = new Color32(0xFF, 0xFF, 0xFF, 0x8c);
	public static Color32 HEX_WHITE = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
	public static Color32 HEX_EMPTY_UNWALKABLE = new Color32(0x00, 0xC8, 0xFF, 0x5a);
	public static Color32 HEX_EMPTY = new Color32(0xFF, 0xFF, 0xFF, 0x3c);
	public static Color32 HEX_INVISIBLE = new Color32(0xFF, 0x32, 0x00, 0x5a);
	public static Color32 HEX_INVISIBLE_WALKABLE = new Color32(0xFF, 0x96, 0x00, 0x5a);
	
	/// <summary>
	/// A Color built from three channels gets an alpha of 1.
	/// </summary>
	public static Color FOREST_UNIT_COLOUR_HAIR = new Color(0f, 1f, 0f);
	public static Color FOREST_UNIT_COLOUR1 = new Color(1f, 1f, 0.5f);
	public static Color FOREST_UNIT_COLOUR2 = new Color(0.159f, 0.47f, 0.5f);

	/// <summary>
	/// Writing a channel as n/255f turns a byte value into Color's float range; for example,
	/// 174/255 is about 0.682.
	/// </summary>
	public static Color GOLD = new Color(1f, 174f / 255f, 0f); // FFAE00
	public static Color CRYSTAL = new Color(0f, .95686275f, 255f);

	public static Color NATURE_DAMAGE = new Color(1f, 0f, 0f);

	public static Color CRYSTAL_EFFECT = new Color(0f, .95686275f, 255f);
	public static Color CRYSTAL_CORRUPTED_EFFECT = new Color(.3529412f, 0f, .11764706f); // 5A001E
	
	public static Color UI_ICON_LOOTED = new Color(.8f, 0f, 0f);
	public static Color UI_ICON_UNDER_ATTACK = new Color(1f, .2f, 0f); // FF3200

	/// <summary>
	/// The architect DEFAULT colours and UI_EQUIP_DEFAULT hold the same values. The LOCKED colours
	/// for architect defence, market and item also match each other. Changing one of them leaves
	/// the others as they were.
	/// </summary>
	public static Color UI_ARCHITECT_DEFENCE_DEFAULT = new Color(.5058824f, .46666667f, .39215687f);
	public static Color UI_ARCHITECT_DEFENCE_LOCKED = new Color(.70980394f, .65882355f, .627451f);
	public static Color UI_ARCHITECT_BOOST_DEFAULT = new Color(.5058824f, .46666667f, .39215687f);
	public static Color UI_ARCHITECT_BOOST_LOCKED = new Color(.16862746f, .16078432f, .14509805f);
	public static Color UI_EQUIP_DEFAULT = new Color(.5058824f, .46666667f, .39215687f);
	public static Color UI_EQUIP_EQUIPPED = new Color(.42745098f, .3882353f, .3137255f);
	
	public static Color UI_MARKET_LOCKED = new Color(.70980394f, .65882355f, .627451f);
	public static Color UI_MARKET_UNLOCKED = new Color(.6313726f, .5803922f, .54901963f);
	
	public static Color UI_ITEM_LOCKED = new Color(.70980394f, .65882355f, .627451f);
	public static Color UI_ITEM_UNLOCKED = new Color(.6313726f, .5803922f, .54901963f);
	
	public static Color UI_ITEM_TITLE_UNLOCKED = new Color(1f, 1f, 1f);
	public static Color UI_ITEM_TITLE_LOCKED = new Color(.5686275f, .5686275f, .5686275f);
	
	public static Color UI_TAB_INACTIVE = new Color(.8627451f, .8627451f, .8627451f);
	public static Color UI_TAB_ACTIVE = new Color(.078431375f, .078431375f, .078431375f);

	/// <summary>
	/// EventLeaderboardMenuItem picks between these two by rank parity to stripe the leaderboard
	/// rows.
	/// </summary>
	public static Color UI_LEADERBOARD_ENTRY_1 = new Color(.69803923f, .64705884f, .56078434f);
	public static Color UI_LEADERBOARD_ENTRY_2 = new Color(.65882355f, .60784316f, .48235294f);
	
	/// <summary>
	/// The A and B variants, plus a CORRUPTED variant, cover camera light, ambient light, fog and
	/// water.
	/// </summary>
	public static Color GAME_CAMERA_LIGHT_A = new Color(1f, 1f, 1f);
	public static Color GAME_CAMERA_LIGHT_B = new Color(1f, 220f / 255, 160f / 255);

	public static Color GAME_CAMERA_LIGHT_CORRUPTED = new Color(1f, 1f, 1f);

	public static Color AMBIENT_LIGHT_NORMAL_A = new Color(.54901963f, .50980395f, .43137255f);
	public static Color AMBIENT_LIGHT_NORMAL_B = new Color(.40392157f, .24313726f, .06666667f);
	public static Color AMBIENT_LIGHT_VILLAGE = new Color(.54901963f, .50980395f, .3529412f);
	public static Color AMBIENT_LIGHT_CORRUPTED = new Color(.7411765f, .54509807f, .62352943f);
	
	public static Color FOG_NORMAL_A = new Color(0f, .70980394f, 1f);
	public static Color FOG_NORMAL_B = new Color(.17254902f, .21960784f, .007843138f);
	public static Color FOG_CORRUPTED = new Color(.6039216f, .015686275f, .43529412f);

	public static Color WATER_OUTER_NORMAL = new Color(0f, 1f, 1f);
	public static Color WATER_OUTER_CORRUPTED = new Color(.22745098f, .14901961f, .1764706f);

	public static Color WATER_FOAM_NORMAL = new Color(.11372549f, .22745098f, .17254902f);
	public static Color WATER_FOAM_CORRUPTED = new Color(.13333334f, .047058824f, .047058824f);
	
	public static Color RARITY_RARE = new Color(.50980395f, .50980395f, .50980395f);
	public static Color RARITY_EPIC = new Color(1f, .68235296f, 0f);
	public static Color RARITY_LEGENDARY = new Color(.23921569f, .8980392f, .047058824f);
}
