/// <summary>
/// Parameterless void callback; though shaped like delegateButtonRelease, the two types are not
/// interchangeable.
/// </summary>
public delegate void delegatePopupClose();
