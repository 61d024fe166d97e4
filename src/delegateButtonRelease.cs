/// <summary>
/// Parameterless void callback; any matching method or lambda can be assigned to it.
/// </summary>
public delegate void delegateButtonRelease();
