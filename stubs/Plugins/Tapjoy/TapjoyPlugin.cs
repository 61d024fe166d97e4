// Stand-in of the Tapjoy plug-in: TapjoyPlugin. Calls are taken and dropped; no connection is made.
using System;
using System.Collections.Generic;

public static class TapjoyPlugin
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;

	public static void EnableLogging(bool enable)
	{
	}

	public static void RequestTapjoyConnect(string appID, string secretKey)
	{
	}

	public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, string> flags)
	{
	}
}
