/// <summary>
/// Tab that carries the equip category it selects, either weapons or one armour slot.
/// </summary>
public class MyProfileEquipTabItem : TabItem
{
    public enum Type
    {
        WEAPON,
        ARMOUR_HELMET,
        ARMOUR_TORSO,
        ARMOUR_ARMS,
        ARMOUR_HANDS,
        ARMOUR_LEGS,
    }

    public Type type;
}
