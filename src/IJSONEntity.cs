/// <summary>
/// Implemented by types that fill their own state from a JSONWrapper.
/// </summary>
public interface IJSONEntity
{
    void PopulateFromJSON(JSONWrapper json);
}
