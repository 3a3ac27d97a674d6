/*
 * Tab that carries the inventory item category it selects.
 */
using Client.Data.Codex;

public class MyProfileInventoryTabItem : TabItem
{
    public ItemInfo.Type type;
}
