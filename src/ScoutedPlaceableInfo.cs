/*
 * A serializable pairing of a placeable type with a count.
 */
using Client.Data.Codex;

[System.Serializable]
public class ScoutedPlaceableInfo
{
	public PlaceableInfo.Type type;
	public int amount;
}
