/// <summary>
/// Lists two window actions, OPEN and CLOSE. OPEN is zero, so it is the default.
/// </summary>
public enum WindowActionType
{
    OPEN,
    CLOSE
}
