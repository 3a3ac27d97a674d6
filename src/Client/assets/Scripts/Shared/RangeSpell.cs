public class RangeSpell
{
}
