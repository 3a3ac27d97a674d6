/// <summary>
/// Declares an internal class with no members beyond an empty public constructor.
/// </summary>
internal class EmptyType
{
    public EmptyType()
    {
    }
}
