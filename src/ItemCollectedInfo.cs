/// <summary>
/// Payload for item-collection handlers, pairing the dropped item with how many were collected.
/// </summary>
public class ItemCollectedInfo
{
	//FOR ITEM COLLECTION (OnItemCollected)
	public DropItem dropItem;
	public int amount;
}
