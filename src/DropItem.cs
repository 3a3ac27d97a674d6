/*
 * Plain data object that identifies a dropped item by its integer item id.
 */
using UnityEngine;

public class DropItem
{
	public int itemId;
}
