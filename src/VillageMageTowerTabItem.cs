/// <summary>
/// A tab tagged with one of three types: info, recipes or enchant.
/// </summary>
public class VillageMageTowerTabItem : TabItem {

    public enum Type {
        INFO,
        RECIPES,
        ENCHANT
    }

    public Type type;
}
