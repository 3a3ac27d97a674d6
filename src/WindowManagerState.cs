/// <summary>
/// Lists six window manager states. IDLE is zero, so it is the default.
/// </summary>
public enum WindowManagerState
{
    IDLE,
    LOADING,
    CLOSING,
    OPENING,
    EMPTY,
    PREPPING
}
