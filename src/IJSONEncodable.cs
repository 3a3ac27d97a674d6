/// <summary>
/// Implemented by types that can serialise themselves to a JSON string.
/// </summary>
public interface IJSONEncodable
{
    string ConvertToJSON();
}
