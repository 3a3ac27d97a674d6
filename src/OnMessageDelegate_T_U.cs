/// <summary>
/// Declares a void message callback type that takes two arguments, of types T and U.
/// </summary>
public delegate void OnMessageDelegate<T, U>(T arg1, U arg2);
