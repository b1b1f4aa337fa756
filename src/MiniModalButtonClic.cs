/// <summary>
/// Delegate type with no parameters and no return value.
/// </summary>
public delegate void MiniModalButtonClic();
