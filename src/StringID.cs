/// <summary>
/// Wraps a string id. == and != compare the ids case-insensitively through ToLower, while Equals
/// and GetHashCode remain reference-based, and the implicit string conversion returns the raw id.
/// Two null StringIDs are ==, and a null and a non-null StringID are not.
/// </summary>
public class StringID
{
    private string _id;

    public StringID(string id)
    {
        _id = id;
    }

    public bool IsNullOrEmpty()
    {
        return string.IsNullOrEmpty(_id);
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return _id;
    }

    public static implicit operator string(StringID id)
    {
        return id._id;
    }

    public static bool operator ==(StringID a, StringID b)
    {
        if (object.ReferenceEquals(a, b))
        {
            return true;
        }

        if ((object)a == null || (object)b == null)
        {
            return false;
        }

        return a._id.ToLower() == b._id.ToLower();
    }

    public static bool operator !=(StringID a, StringID b)
    {
        return !(a == b);
    }
}
