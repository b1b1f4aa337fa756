/// <summary>
/// Delegate type with no parameters and no return value, for bare notifications.
/// </summary>
public delegate void Callback();
