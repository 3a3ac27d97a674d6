/// <summary>
/// Describes a JSON-populated condition that can be invoked and asked whether it is met.
/// </summary>
public interface ICriteria : IJSONEntity
{
    void Call();

    bool IsMet();
}
