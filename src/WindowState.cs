/// <summary>
/// Lists seven window lifecycle states. INACTIVE is zero, so it is the default.
/// </summary>
public enum WindowState
{
    INACTIVE,
    LOADING,
    LOADED,
    OPENING,
    OPEN,
    CLOSING,
    CLOSED
}
