/*
 * A blueprint item that points at another codex entry. It loads its kind from "t", plus an item id
 * and an item type string. The Set methods copy the target's name into this item's display name
 * and description. The Get methods find the target again, either from the stored item or by
 * looking up itemId or itemType in the matching codex.
 */
namespace Client.Data.Codex
{
  public class BlueprintInfo : ItemInfo
  {
    public BlueprintInfo.Type type;

    public int itemId;

    public string itemType;

    private ItemInfo blueprintItemInfo;

    private EnchantmentInfo enchantmentInfo;

    public override void PopulateFromJSON(JSONWrapper json)
    {
      base.PopulateFromJSON(json);
      // A missing or unknown "t" gives ArmouryItem.
      type = json.GetEnum<BlueprintInfo.Type>("t", BlueprintInfo.Type.ArmouryItem);
      json.Get("iId", ref itemId);
      json.Get("iT", ref itemType);
    }

    public void SetBlueprintLaboratoryItem(ItemInfo itemInfo)
    {
      blueprintItemInfo = itemInfo;
      name = blueprintItemInfo.name + " Blueprint";
      description = "Blueprint for creating " + blueprintItemInfo.name + " at your Laboratory";
    }

    public void SetBlueprintArmouryItem(ItemInfo itemInfo)
    {
      blueprintItemInfo = itemInfo;
      name = blueprintItemInfo.name + " Blueprint";
      description = "Blueprint for crafting " + blueprintItemInfo.name + " at your Armory";
    }

    public void SetBlueprintEnchantment(EnchantmentInfo enchantmentInfo)
    {
      enchantmentInfo = enchantmentInfo;
      name = enchantmentInfo.name + " Recipe";
      // The target description's first letter is made lower case, so "Adds fire" is appended as
      // "adds fire". An empty description appends nothing.
      description = "Recipe for enchanting " + enchantmentInfo.name + " on your gear at your Mage Tower. Swish " + (enchantmentInfo.description.Length > 0 ? enchantmentInfo.description.Substring(0, 1).ToLower() + enchantmentInfo.description.Substring(1, enchantmentInfo.description.Length - 1) : string.Empty);
    }

    public void SetBlueprintBoost(BoostInfo boostInfo)
    {
      boostInfo = boostInfo;
      name = boostInfo.name + " Schematic";
      description = "Schematic for apply " + boostInfo.name + " Boost to your defences. " + boostInfo.description;
    }

    public ItemInfo GetItem()
    {
      return blueprintItemInfo;
    }

    public EnchantmentInfo GetEnchantment()
    {
      // This looks up itemId each time and does not read a stored field.
      return CodexEnchantments.instance.GetEnchantment(itemId);
    }

    public BoostInfo GetBoost()
    {
      return CodexBoosts.instance.GetBoost(itemId);
    }

    public PlaceableInfo GetPlaceable()
    {
      // itemType must parse as a PlaceableInfo.Type name.
      return CodexDefences.instance.Get(EnumUtils.ParseEnum<PlaceableInfo.Type>(itemType));
    }

    public enum Type
    {

      ArmouryItem,

      ApothecaryItem,

      Boost,

      Buff,

      Enchantment,

      Placeable
    }
  }
}
