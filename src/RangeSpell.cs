/// <summary>
/// Declares an empty class with no state or behaviour.
/// </summary>
public class RangeSpell
{
}
