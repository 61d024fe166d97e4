/// <summary>
/// Takes a command, a Hashtable and two optional delegateNetworkData callbacks, both null by
/// default.
/// </summary>
public delegate void delegateNetworkSendData(string command, System.Collections.Hashtable dataObj, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null);
