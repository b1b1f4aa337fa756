/// <summary>
/// Delegate type that receives a single JSON string.
/// </summary>
public delegate void socketCallback(string json);
