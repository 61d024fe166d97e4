// Stand-in of the Facebook SDK for Unity: FB and its result and delegate types. Nobody is signed in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public readonly string Text;
	public readonly string Error;

	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	const string notSignedIn = "Not signed in to Facebook";

	/// <summary>
	/// This stub always returns false; the SDK reports whether a user is signed in.
	/// </summary>
	public static bool IsLoggedIn { get { return false; } }
	public static string UserId { get { return string.Empty; } }
	public static string AccessToken { get { return string.Empty; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	/// <summary>
	/// This stub shows no login dialog, while the SDK asks the user to sign in.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		Answer(callback);
	}

	public static void Logout()
	{
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
	{
		Answer(callback);
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		Answer(callback);
	}

	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		Answer(callback);
	}

	public static void PublishInstall(FacebookDelegate callback)
	{
		Answer(callback);
	}

	// Every request fails as one made without a session does.
	static void Answer(FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("{\"error\":\"" + notSignedIn + "\"}", notSignedIn));
	}

	public static class AppEvents
	{
		public static void LogEvent(string logEvent)
		{
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
		}
	}
}
