public enum WindowManagerType
{
    CORE
}
