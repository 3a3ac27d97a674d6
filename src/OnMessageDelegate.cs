/// <summary>
/// Declares a void callback type with no parameters, used for message notifications.
/// </summary>
public delegate void OnMessageDelegate();
