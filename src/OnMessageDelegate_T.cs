/// <summary>
/// Declares a void message callback type that takes one argument of type T.
/// </summary>
public delegate void OnMessageDelegate<T>(T arg1);
