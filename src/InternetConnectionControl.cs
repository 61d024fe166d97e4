/*
 * Decides whether server calls may be tried, from two static flags: the last ping's result and a
 * forced-offline flag. The ping runs as a coroutine on NetworkControl and waits up to two seconds
 * of frame time. It sets the ping flag, clears forced offline on success, then notifies
 * subscribers and calls back. Subscribers are keyed by object, so subscribing again replaces the
 * earlier callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whether the game may talk to the server: online after the last ping answered, until a failed
/// request forces offline mode. A full re-evaluation lifts the forced state again.
/// </summary>
public static class InternetConnectionControl
{
	/// <summary>
	/// Measured as summed Time.deltaTime, so a scaled timeScale or long frames change the real
	/// wait.
	/// </summary>
	private const float PING_TIMEOUT = 2f;

	/// <summary>
	/// Starts true, so calls are allowed before any ping has run.
	/// </summary>
	private static bool _pingOnline = true;
	private static bool _forcedOffline;
	private static Dictionary<object, delagateInternetStateChange> _subscribers = new Dictionary<object, delagateInternetStateChange>();

	public static bool reevaluateConnection(bool doFullCheck = false)
	{
		if (doFullCheck)
		{
			_forcedOffline = false;
		}
		return canAttemptServerCall();
	}

	public static bool canAttemptServerCall()
	{
		// The debug switch blocks calls without touching either flag.
		if (DebugManager.instance != null && DebugManager.instance.fakeNoInternet)
		{
			return false;
		}
		return _pingOnline && !_forcedOffline;
	}

	public static bool canAttemptVolatileServerCall()
	{
		return canAttemptServerCall();
	}

	/// <summary>
	/// Pings the server and calls done when it answered, failed or timed out.
	/// </summary>
	public static void asyncInternetCheckWithPingCheck(Action done)
	{
		NetworkControl network = MonoSingletonNoCreate<NetworkControl>.instance;
		if (network == null)
		{
			// Without a NetworkControl to run the coroutine, the game is treated as offline and
			// done is called at once.
			_pingOnline = false;
			done();
			return;
		}
		network.StartCoroutine(ping(done));
	}

	private static IEnumerator ping(Action done)
	{
		Hashtable request = new Hashtable();
		request["appV"] = ConfControl.appVersion;
		WWWForm form = new WWWForm();
		form.AddField(NTrans.JSON, MiniJSON.Json.Serialize(request));
		form.AddField(NTrans.COMMAND, CTrans.PING);
		WWW www = new WWW(ConfControl.gatewayURL, form);
		float waited = 0f;
		while (!www.isDone && waited < PING_TIMEOUT)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		// A request still pending at the timeout counts as offline, as does any error text.
		_pingOnline = www.isDone && string.IsNullOrEmpty(www.error);
		if (_pingOnline)
		{
			_forcedOffline = false;
		}
		updateSubscribers();
		done();
	}

	public static void forceOfflineMode()
	{
		_forcedOffline = true;
		updateSubscribers();
	}

	public static void updateSubscribers()
	{
		bool active = canAttemptVolatileServerCall();
		// Iterates a copy because dead subscribers are removed from the dictionary inside the
		// loop.
		foreach (KeyValuePair<object, delagateInternetStateChange> pair in new List<KeyValuePair<object, delagateInternetStateChange>>(_subscribers))
		{
			UnityEngine.Object unityObject = pair.Key as UnityEngine.Object;
			// Only Unity objects can be seen as destroyed; other keys stay until replaced.
			if (pair.Key is UnityEngine.Object && unityObject == null)
			{
				_subscribers.Remove(pair.Key);
				continue;
			}
			pair.Value(active);
		}
	}

	public static void subscribeToVolatileInternetStateChanges(object subscriber, delagateInternetStateChange callBack)
	{
		_subscribers[subscriber] = callBack;
	}
}
