/// <summary>
/// Callback taking a data object and a binary string that defaults to empty when omitted.
/// </summary>
public delegate void delegateNetworkData(object dataObj, string binary = "");
