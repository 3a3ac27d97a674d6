using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// A custom version struct that overwrites the default struct as it is
/// badly broken.
/// </summary>
public struct Version
{
    public int major;
    public int minor;
    public int revision;

    /// <summary>
    /// Initializes a new instance of the <see cref="Version"/> struct.
    /// </summary>
    /// <param name="version">Version string.</param>
    public Version(string version)
    {
        // Null, empty or unmatched strings leave 0.0.0.
        major = minor = revision = 0;

        if (string.IsNullOrEmpty(version))
        {
            return;
        }

        // The match is unanchored and each part is 1 to 6 digits, so int.Parse cannot overflow.
        // "v2.5" gives 2.5.0 and "10.4.1-beta" gives 10.4.1. If there is more than one match, the
        // last one wins.
        Regex regex = new Regex(@"(?<Major>[0-9]{1,6})\.(?<Minor>[0-9]{1,6})\.?(?<Revision>[0-9]{1,6})?");

        if (!regex.IsMatch(version))
        {
            return;
        }

        MatchCollection match = regex.Matches(version);

        foreach (Match m in match)
        {
            major = m.Groups["Major"].Success ? int.Parse(m.Groups["Major"].Value) : 0;
            minor = m.Groups["Minor"].Success ? int.Parse(m.Groups["Minor"].Value) : 0;
            revision = m.Groups["Revision"].Success ? int.Parse(m.Groups["Revision"].Value) : 0;
        }
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="Version"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="Version"/>.</returns>
    public override string ToString()
    {
        return string.Format("{0}.{1}.{2}", major, minor, revision);
    }

    public override bool Equals(object obj)
    {
        // ValueType.Equals compares all three fields, so this agrees with ==.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Together with the string conversion below, this lets comparisons like v &lt; "1.2.0" work
    /// directly.
    /// </summary>
    public static implicit operator Version(string value)
    {
        return new Version(value);
    }

    public static implicit operator string(Version value)
    {
        return value.major + "." + value.minor + "." + value.revision;
    }

    public static bool operator ==(Version a, Version b)
    {
        return (a.major == b.major && a.minor == b.minor && a.revision == b.revision);
    }

    /// <summary>
    /// Compares major, then minor, then revision. For example, 1.2.9 &lt; 1.3.0 and 2.0.0 &gt;
    /// 1.9.9. Equal versions are neither &lt; nor &gt;.
    /// </summary>
    public static bool operator <(Version a, Version b)
    {
        // major
        if (a.major < b.major)
        {
            return true;
        }
        else if (a.major == b.major && a.minor < b.minor)
        {
            return true;
        }
        else if (a.major == b.major && a.minor == b.minor && a.revision < b.revision)
        {
            return true;
        }

        return false;
    }

    public static bool operator >(Version a, Version b)
    {
        return (b < a);
    }

    public static bool operator !=(Version a, Version b)
    {
        return !(a == b);
    }
}
