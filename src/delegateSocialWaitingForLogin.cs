/// <summary>
/// Another parameterless void callback, a distinct type from the other no-argument delegates.
/// </summary>
public delegate void delegateSocialWaitingForLogin();
