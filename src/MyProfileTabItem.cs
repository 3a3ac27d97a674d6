/// <summary>
/// Tab that carries which profile section it selects.
/// </summary>
public class MyProfileTabItem : TabItem
{
    public enum Type
    {
        INFO,
        EQUIP,
        ITEMS,
    }

    public Type type;
}
