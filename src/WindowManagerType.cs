/// <summary>
/// Has a single member, CORE, which is therefore also the default value.
/// </summary>
public enum WindowManagerType
{
    CORE
}
