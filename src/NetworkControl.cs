/*
 * Sends commands to one gateway URL as form posts and routes each reply back to the callbacks
 * registered for that request. sendData stamps the caller's table with device, player, social and
 * session fields and security tokens, and numbers the request with queryId. It stores the success
 * callback by that number and the failure callback by the WWW object, then starts WaitForRequest.
 * That coroutine parses the reply as key=value pairs, acts on server-pushed keys, then invokes and
 * clears the callbacks. pingCheck uses its own timed coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BVSerializer;
using skCollisionDetectors;

public class NetworkControl : MonoSingletonNoCreate<NetworkControl>
{
	private const float MAX_PING_WAIT_TIME = 2f;

	/// <summary>
	/// Static, so it survives Reset: once one li request is sent with isSl true, every later li
	/// sends false.
	/// </summary>
	private static bool _sentInitialLoginRequest;

	/// <summary>
	/// Only one pending ping callback is held, so a second pingCheck before the first finishes
	/// replaces it.
	/// </summary>
	private static Action _pingCallBack;

	private static bool _performingPingCheck;

	private static bool _pingCheckOnlineStatus;

	/// <summary>
	/// Raised by each exception during reply handling in WaitForRequest and not lowered anywhere in
	/// this class.
	/// </summary>
	private int _consecutiveServerErrors;

	public string gatewayURL = string.Empty;

	public GUIDControl guidControl;

	/// <summary>
	/// Shared by sendData and pingCheck. It is incremented before each request and sent as qId so
	/// the reply can be matched back; Reset does not clear it.
	/// </summary>
	private int queryId;

	/// <summary>
	/// Maps a boxed int query id to its success callback; entries are set to null after use rather
	/// than removed.
	/// </summary>
	private Hashtable queryCallBack;

	/// <summary>
	/// Keyed by the request object rather than by query id, so error paths that never parse a qId
	/// can still find the callback.
	/// </summary>
	private Dictionary<WWW, delegateNetworkData> queryFailCallBack;

	public string assetBundleURL = string.Empty;

	private bool _sendingErrorMessage;

	public static int sessionId;

	public string userMediaURL
	{
		get
		{
			// Swaps the script name inside the gateway URL; if the gateway URL does not contain
			// TunnelTown.php, the result equals the gateway URL.
			return gatewayURL.Replace("TunnelTown.php", "UserImageFetch.php");
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	public override void InitFromSingleton()
	{
		Reset();
	}

	/// <summary>
	/// Recreates the GUID allocator and both callback tables, so replies to earlier requests find
	/// no callbacks afterwards.
	/// </summary>
	public void Reset()
	{
		guidControl = new GUIDControl();
		queryCallBack = new Hashtable();
		queryFailCallBack = new Dictionary<WWW, delegateNetworkData>();
		gatewayURL = ConfControl.gatewayURL;
		assetBundleURL = ConfControl.assetURL + "assetBundles/";
		// The platform folder is fixed to Android here.
		assetBundleURL += "Android/";
	}

	public void sendData(string command, Hashtable dataObj, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Debug.Log("**^^^^^ sending " + command + " to SERVER " + gatewayURL);
		try
		{
			// Local-only players may not send these five commands, and the call returns without
			// invoking either callback.
			if (UserControl.isCurrentPlayerLocalOnly && (command == "ld" || command == "sd" || command == "bi" || command == "id" || command == "li"))
			{
				Debug.LogError("BLOCK " + command + " CALL");
				return;
			}
			// When the connectivity check refuses, the failure callback gets null data and an
			// empty string synchronously, before any request exists.
			if (!InternetConnectionControl.canAttemptServerCall())
			{
				Debug.Log("NOT SENDING DATA because canAttemptServerCall() is false");
				if (failCallBack != null)
				{
					failCallBack(null, string.Empty);
				}
				return;
			}
			WWWForm wWWForm = new WWWForm();
			queryId++;
			string empty = string.Empty;
			// The caller's table is modified in place with these common fields and is later
			// serialised whole as field j.
			dataObj["appV"] = ConfControl.appVersion;
			dataObj["dt"] = MonoSingletonNoCreate<PlatformManager>.instance.deviceModel;
			dataObj["dst"] = "stg";
			empty = "googleplay";
			dataObj["idDidFA"] = empty;
			// For vb the alias of the den being viewed is sent; every other command sends the
			// current player's alias.
			dataObj["pN"] = ((!(command == "vb")) ? UserControl.saveAliasOfCurrentPlayer : UserControl.SaveAliasOfDenBeingViewed);
			// For these commands the payload in d travels as a separately escaped form field b,
			// and d is blanked so the JSON in j does not carry it too.
			if (command == "lSocAcc" || command == "sd")
			{
				if (command == "sd")
				{
					if (!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
					{
						MonoSingletonNoCreate<BatchManagerControl>.instance.addToSettingsBatchControl(new string[1] { "0" });
					}
					// The counter is raised before it is read, so the value sent already includes
					// this save.
					dataObj["cOs"] = ++MonoSingleton<DataStateControl>.instance.consecOnlineSaves;
				}
				wWWForm.AddField("b", WWW.EscapeURL(dataObj["d"].ToString()));
				dataObj["d"] = string.Empty;
			}
			// Image bytes go as a multipart file field, and the key is blanked so the JSON holds
			// no byte array.
			if (dataObj.ContainsKey("idba"))
			{
				byte[] data = dataObj["idba"] as byte[];
				wWWForm.AddBinaryData("idba", data, "imageName");
				dataObj["idba"] = string.Empty;
			}
			// These commands also carry a snapshot of level, stars, gems, experience and tutorial
			// state under pdO.
			if (command == "sd" || command == "ap" || command == "ali" || command == "lSocAcc")
			{
				Hashtable hashtable = new Hashtable();
				hashtable["pdL"] = PlayerData.instance.level;
				hashtable["pdS"] = PlayerData.instance.stars;
				hashtable["pdG"] = PlayerData.instance.gems;
				hashtable["pdE"] = PlayerData.instance.experience;
				hashtable["pdT"] = MonoSingleton<TutorialManager>.instance.GetTutorialStateInt();
				dataObj["pdO"] = hashtable;
			}
			// Same split as above, applied to the dMb body built by sendDebugLogToDevs.
			if (command == "sde")
			{
				wWWForm.AddField("b", WWW.EscapeURL(dataObj["dMb"].ToString()));
				dataObj["dMb"] = string.Empty;
			}
			if (command == "li")
			{
				Debug.Log("**** SENDING LOGIN   playerName=" + dataObj["pN"] + " nameCurrViewingPlayer=" + UserControl.SaveAliasOfDenBeingViewed + " socialid=" + UserControl.socialIdOfCurrentPlayer);
				// isSl is true only for the first li whose alias equals the alias of the den being
				// viewed, which happens once while the static flag lives.
				if (!_sentInitialLoginRequest && dataObj["pN"] != null && (string)dataObj["pN"] == UserControl.SaveAliasOfDenBeingViewed)
				{
					dataObj["isSl"] = true;
					_sentInitialLoginRequest = true;
				}
				else
				{
					dataObj["isSl"] = false;
				}
			}
			// lpHs is true for lSocAcc, or when a cached save file exists for the current player.
			if (UserControl.isCurrentPlayerLocalOnly)
			{
				dataObj["iLp"] = true;
				dataObj["lpHs"] = command == "lSocAcc" || UserControl.cachedSaveFileOfCurrPlayer != null;
			}
			// Builds sAUsAccAl from the account being linked (when dSA and dSiNet are both
			// non-empty) plus the stored social aliases. Dictionary.Add throws on a repeated
			// network key, and that exception reaches the catch below.
			if (UserControl.SocialAccountsAlias != null && UserControl.SocialAccountsAlias.Count > 0 || (dataObj["dSA"] != null && !string.IsNullOrEmpty(dataObj["dSA"].ToString()) && !string.IsNullOrEmpty(dataObj["dSiNet"].ToString())))
			{
				dataObj["sAUsAccAl"] = new Dictionary<string, string>();
				if (dataObj["dSA"] != null && !string.IsNullOrEmpty(dataObj["dSA"].ToString()) && !string.IsNullOrEmpty(dataObj["dSiNet"].ToString()))
				{
					(dataObj["sAUsAccAl"] as Dictionary<string, string>).Add(dataObj["dSiNet"].ToString(), dataObj["dSA"].ToString());
				}
				if (UserControl.SocialAccountsAlias != null)
				{
					foreach (KeyValuePair<string, string> item in UserControl.SocialAccountsAlias)
					{
						(dataObj["sAUsAccAl"] as Dictionary<string, string>).Add(item.Key, item.Value);
					}
				}
			}
			// When visiting a buddy, vb is sent as both sId and sNet and the visited account goes
			// in dSiD and dSiNet; otherwise the current player's account is sent.
			if (UserControl.IsVisitingBuddy && command == "vb")
			{
				dataObj["sId"] = (dataObj["sNet"] = "vb");
				dataObj["dSiD"] = UserControl.socialAccountOfPlayerBeingVisited.socialId;
				dataObj["dSiNet"] = UserControl.socialAccountOfPlayerBeingVisited.accountType;
				Debug.LogWarning("*** VISITING BUDDY socialId=" + UserControl.socialAccountOfPlayerBeingVisited.socialId + "  socialAccountType=" + UserControl.socialAccountOfPlayerBeingVisited.accountType);
			}
			else
			{
				dataObj["sNet"] = UserControl.socialAccountTypeOfCurrentPlayer;
				dataObj["sId"] = UserControl.socialIdOfCurrentPlayer;
			}
			if (MonoSingletonNoCreate<FacebookControl>.instance != null && !string.IsNullOrEmpty(MonoSingletonNoCreate<FacebookControl>.instance.auth_token) && !string.IsNullOrEmpty(MonoSingletonNoCreate<FacebookControl>.instance.socialId))
			{
				dataObj["stSAT"] = MonoSingletonNoCreate<FacebookControl>.instance.auth_token;
				dataObj["stSID"] = MonoSingletonNoCreate<FacebookControl>.instance.socialId;
			}
			if (DataStateControl.applicationClosing || DataStateControl.applicationPausing)
			{
				dataObj["cMS"] = true;
			}
			// A caller-supplied ts is kept; otherwise current UTC epoch seconds are cast to int.
			if (dataObj["ts"] == null)
			{
				dataObj["ts"] = (int)EpochUtils.getNowUTCSeconds();
			}
			dataObj["numSesh"] = UserControl.numTTOpenOrResume;
			wWWForm.AddField("stS", UserControl.getSecTokenSId());
			wWWForm.AddField("stSD", UserControl.getSecTokenSDId());
			wWWForm.AddField("stST", UserControl.getSecTokenSTTId());
			wWWForm.AddField("stSTD", UserControl.getSecTokenSTTDId());
			if (callBack != null)
			{
				queryCallBack[queryId] = callBack;
			}
			// Serialised after every field above is set; the binary and b or dMb payloads were
			// already blanked, so they are not duplicated here.
			wWWForm.AddField("j", MiniJSON.Json.Serialize(dataObj));
			wWWForm.AddField("qId", queryId);
			wWWForm.AddField("c", command);
			// Constructing the WWW starts the POST; the failure callback is then keyed by this
			// object.
			WWW wWW = new WWW(gatewayURL, wWWForm);
			if (failCallBack != null)
			{
				queryFailCallBack[wWW] = failCallBack;
			}
			StartCoroutine(WaitForRequest(wWW));
		}
		catch (Exception e)
		{
			// Any exception while building the request is handed to DebugManager, and neither
			// callback is called.
			MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e, this);
		}
	}

	private IEnumerator WaitForRequest(WWW www)
	{
		// Suspends until the request completes; a non-empty error takes the branch at the end that
		// forces offline mode.
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			try
			{
				Hashtable returnData = new Hashtable();
				// The reply must be &-separated pairs with exactly one = each; for example,
				// qId=7&j={} yields qId as the int 7 and j as "{}". A value containing = or &
				// fails the split.
				string[] wwwReturn = www.text.Split('&');
				string[] array = wwwReturn;
				foreach (string pair in array)
				{
					string[] splitPair = pair.Split('=');
					if (splitPair.Length != 2)
					{
						Debug.LogError("ERROR: Server response with invalid pair length: " + pair.Length);
						int j = 0;
						while (j < splitPair.Length)
						{
							Debug.LogError("*** splitPair[" + j + "]=" + splitPair[j]);
							j++;
						}
						// A malformed pair aborts handling: the failure callback fires once and is
						// nulled, while the success callback stays registered.
						if (queryFailCallBack.ContainsKey(www) && queryFailCallBack[www] != null)
						{
							queryFailCallBack[www](null, string.Empty);
							queryFailCallBack[www] = null;
						}
						yield break;
					}
					returnData[splitPair[0]] = splitPair[1];
					if (splitPair[0] == "qId")
					{
						// Converted to int so the key matches the boxed int keys stored by
						// sendData, since a string "7" would not find the entry.
						returnData[splitPair[0]] = int.Parse(returnData[splitPair[0]].ToString());
					}
				}
				if (returnData != null)
				{
					// These server-pushed keys are processed on every well-formed reply, before
					// and regardless of any callback.
					if (returnData.ContainsKey("fc2cSs") && returnData["fc2cSs"] != null && returnData["fc2cSs"].ToString() == "true")
					{
						MonoSingleton<DataStateControl>.instance.forceChooseServerState = true;
					}
					if (returnData.ContainsKey("cM") && returnData["cM"] != null)
					{
						object obj = MiniJSON.Json.Deserialize(returnData["cM"].ToString());
						if (obj is List<object> && (obj as List<object>).Count > 0)
						{
							MonoSingletonNoCreate<ServerMessagesControl>.instance.queueClientMessages(obj as List<object>);
							MonoSingletonNoCreate<ServerMessagesControl>.instance.RequestParseMessages(null, true);
						}
					}
					// Social identities from the reply are applied only while the player is in
					// their own den.
					if (UserControl.IsMyDen && returnData.ContainsKey("idSAccs") && returnData["idSAccs"] != null)
					{
						object obj2 = MiniJSON.Json.Deserialize(returnData["idSAccs"].ToString());
						if (obj2 is List<object>)
						{
							UserControl.ProcessServerSocialIdentities(obj2 as List<object>);
						}
					}
				}
				// A reply with no qId makes this a null-key Hashtable lookup, which throws
				// ArgumentNullException into the catch below.
				if (queryCallBack[returnData["qId"]] != null)
				{
					object obj3 = null;
					// When j is absent, the callback receives the whole parsed pair table instead
					// of decoded JSON.
					if (returnData["j"] != null)
					{
						obj3 = MiniJSON.Json.Deserialize(returnData["j"].ToString());
					}
					else
					{
						obj3 = returnData;
					}
					string binaryStr = string.Empty;
					if (returnData["b"] != null)
					{
						binaryStr = returnData["b"].ToString();
					}
					(queryCallBack[returnData["qId"]] as delegateNetworkData)(obj3, binaryStr);
					// Both entries are nulled rather than removed, so each callback runs at most
					// once per request.
					queryCallBack[returnData["qId"]] = null;
					if (queryFailCallBack.ContainsKey(www) && queryFailCallBack[www] != null)
					{
						queryFailCallBack[www] = null;
					}
					_sendingErrorMessage = false;
				}
			}
			catch (Exception ex)
			{
				Exception e = ex;
				_consecutiveServerErrors++;
				string text = "SERVER ERROR!!!!! consecutive:" + _consecutiveServerErrors + " most likely a 500 : " + e.Message;
				Debug.Log(text);
				Debug.LogError(text);
				if (ConfControl.environment == "prod")
				{
					// Traced: with popups enabled, the first and second errors (counts 1 and 2)
					// force offline mode, and the third (count 3) is only logged.
					if (MonoSingletonNoCreate<DebugManager>.instance.showServerErrorPopups && _consecutiveServerErrors < 3)
					{
						InternetConnectionControl.forceOfflineMode();
					}
				}
				else if (MonoSingletonNoCreate<DebugManager>.instance.showServerErrorPopups)
				{
					string errorMessage = "Server Error:" + e.Message;
					// Up to three caller frames are appended, each only when its method resolves.
					System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(1);
					System.Reflection.MethodBase method = stackFrame.GetMethod();
					System.Diagnostics.StackFrame stackFrame2 = new System.Diagnostics.StackFrame(2);
					System.Reflection.MethodBase method2 = stackFrame2.GetMethod();
					System.Diagnostics.StackFrame stackFrame3 = new System.Diagnostics.StackFrame(3);
					System.Reflection.MethodBase method3 = stackFrame3.GetMethod();
					errorMessage += ",\r\n STACK TRACE:";
					if (method != null)
					{
						errorMessage = errorMessage + ",\r\nFrame1:" + method.DeclaringType.ToString() + ":" + method.ToString();
					}
					if (method2 != null)
					{
						errorMessage = errorMessage + ",\r\nFrame2:" + method2.DeclaringType.ToString() + ":" + method2.ToString();
					}
					if (method3 != null)
					{
						errorMessage = errorMessage + ",\r\n,\r\nFrame3:" + method3.DeclaringType.ToString() + ":" + method3.ToString();
					}
					if (e != null && e.Message != null)
					{
						errorMessage = errorMessage + ",\r\n\r\n Error : " + e.Message + " ,\r\n StackTrace: " + e.ToString();
					}
					if (e.Source != null)
					{
						errorMessage = errorMessage + " ,\r\n Source : " + e.Source.ToString();
					}
					Popup_Error_Dialog popup_Error_Dialog = (Popup_Error_Dialog)HUDManager.instance.GetPopupPrefabWithName("Error_Dialog");
					popup_Error_Dialog.dialogText = errorMessage;
					HUDManager.instance.ShowPopup("Error_Dialog");
					// The text is set again after ShowPopup, with a space inserted before each
					// backslash.
					popup_Error_Dialog.dialogText = errorMessage.Replace("\\", " \\");
				}
				// Whatever threw, the failure callback runs once and is cleared; a success
				// callback that already ran before the throw is not undone.
				if (queryFailCallBack.ContainsKey(www) && queryFailCallBack[www] != null)
				{
					queryFailCallBack[www](null, string.Empty);
					queryFailCallBack[www] = null;
				}
			}
		}
		else
		{
			// Offline mode is forced before the failure callback runs.
			InternetConnectionControl.forceOfflineMode();
			Debug.Log("WWW Error (so forcing offline): " + www.error);
			if (queryFailCallBack.ContainsKey(www) && queryFailCallBack[www] != null)
			{
				queryFailCallBack[www](null, string.Empty);
				queryFailCallBack[www] = null;
			}
		}
	}

	private IEnumerator WaitForPingRequest(WWW www)
	{
		// Polls each frame instead of yielding the request, so the wait ends on an error, on
		// completion, or after about two seconds of frame time.
		float pingElapsedTime = 0f;
		if (!www.isDone)
		{
			while (true)
			{
				pingElapsedTime += Time.deltaTime;
				if (!string.IsNullOrEmpty(www.error))
				{
					break;
				}
				if (pingElapsedTime > 2f)
				{
					break;
				}
				if (www.isDone)
				{
					break;
				}
				yield return new WaitForEndOfFrame();
			}
		}
		// The callback gets no result, so the outcome is not reported. It is read from the static
		// field at the end, so if another pingCheck replaced it, the newer callback runs here and
		// the later coroutine finds null.
		if (_pingCallBack != null)
		{
			_pingCallBack();
			_pingCallBack = null;
		}
	}

	/// <summary>
	/// Skips sendData entirely: no connectivity check, no player, session or token fields, and no
	/// reply parsing.
	/// </summary>
	public void pingCheck(Action callBack)
	{
		_pingCallBack = callBack;
		Hashtable hashtable = new Hashtable();
		hashtable["appV"] = ConfControl.appVersion;
		WWWForm wWWForm = new WWWForm();
		queryId++;
		wWWForm.AddField("j", MiniJSON.Json.Serialize(hashtable));
		wWWForm.AddField("qId", queryId);
		wWWForm.AddField("c", "pi");
		WWW www = new WWW(gatewayURL, wWWForm);
		StartCoroutine(WaitForPingRequest(www));
	}

	public void saveGlobalState(string key, BVModels.GlobalState globalState, int stateId)
	{
		string text = SerializerUtil.serializeGlobalState(globalState);
		// Normally the serialised state is queued in the global-state batch with a timestamp and
		// stateId. When this DebugManager flag is set, it is instead posted directly as sd.
		if (!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
		{
			var nowUTCSeconds = EpochUtils.getNowUTCSeconds();
			string[] fields = new string[3]
			{
				nowUTCSeconds.ToString(),
				stateId.ToString(),
				text
			};
			MonoSingletonNoCreate<BatchManagerControl>.instance.addToGlobalStateBatchControl(fields);
		}
		else
		{
			Hashtable hashtable = new Hashtable();
			if (!MonoSingletonNoCreate<DebugManager>.instance.dontProcessLocalData)
			{
				text = LocalState.Process(text, UserControl.SaveAliasOfDenBeingViewed);
			}
			hashtable["d"] = text;
			hashtable["k"] = key;
			// The direct path sends gSid 1 and does not use stateId.
			hashtable["gSid"] = 1;
			sendData("sd", hashtable);
		}
	}

	public void login(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		// Outside the player's own den this sends vb instead of li, which sendData treats
		// specially for aliases and account fields.
		sendData((!UserControl.IsMyDen) ? "vb" : "li", hashtable, callBack, failCallBack);
	}

	public void anonymousLogin(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Debug.Log("*** send anonymous login");
		Hashtable hashtable = new Hashtable();
		sendData("ali", hashtable, callBack, failCallBack);
	}

	public void createAccount(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Debug.Log("*** CREATE ACCOUNT()");
		Hashtable hashtable = new Hashtable();
		sendData("ca", hashtable, callBack, failCallBack);
	}

	public void anonymousPing(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		sendData("ap", hashtable, callBack, failCallBack);
	}

	public void linkAccountToSocial(string socialAccountType, string socialId, string socialAlias, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Debug.Log("** linkAccountToSocial()  socialNetwork=" + socialAccountType + "socialId=" + socialId + " socialAlias=" + socialAlias);
		// The current global-state batch data becomes d, which sendData moves into form field b
		// for lSocAcc.
		Hashtable dataObject = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject();
		Hashtable hashtable = new Hashtable();
		hashtable["d"] = dataObject["data"];
		hashtable["dSiNet"] = socialAccountType;
		// The social id is processed and URL-escaped before it enters the table.
		hashtable["dSiD"] = WWW.EscapeURL(ServerData.Process(socialId));
		hashtable["dSA"] = socialAlias;
		sendData("lSocAcc", hashtable, callBack, failCallBack);
	}

	public void doesSocialAccountExist(string socialAccountType, string socialId, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Debug.Log(" doesSocialAccountExist() " + socialAccountType + " " + socialId);
		Hashtable hashtable = new Hashtable();
		hashtable["dSiNet"] = socialAccountType;
		hashtable["dSiD"] = WWW.EscapeURL(ServerData.Process(socialId));
		sendData("dsAe", hashtable, callBack, failCallBack);
	}

	public void resetData(delegateNetworkData callBack = null, string resetType = "")
	{
		Hashtable hashtable = new Hashtable();
		// resetType becomes a key whose value is true.
		hashtable[resetType] = true;
		sendData("rp", hashtable, callBack);
	}

	public void unlinkSocialAccount(string socialAccountType, string socialId, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["dSiNet"] = socialAccountType;
		hashtable["dSiD"] = WWW.EscapeURL(ServerData.Process(socialId));
		sendData("unLkS", hashtable, callBack, failCallBack);
	}

	public void sendIAPTransactionReceipt(string productIdentifier, string transactionIdentifier, string base64EncodedTransactionReceipt, delegateNetworkData callBack = null)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["iapPd"] = productIdentifier;
		hashtable["iapTid"] = transactionIdentifier;
		hashtable["iapR"] = base64EncodedTransactionReceipt;
		hashtable["iapS"] = true;
		// Local-only players send aCr instead of cr.
		sendData((!UserControl.isCurrentPlayerLocalOnly) ? "cr" : "aCr", hashtable, callBack);
	}

	public void sendIAPTransactionReceiptFromUnibill(string productIdentifier, string transactionReceipt, delegateNetworkData callBack = null, string userId = null)
	{
		// A null receipt sends nothing, and the callback is not called.
		if (transactionReceipt != null)
		{
			Hashtable hashtable = new Hashtable();
			hashtable["iapPd"] = productIdentifier;
			hashtable["iapR"] = transactionReceipt;
			hashtable["iapS"] = true;
			sendData((!UserControl.isCurrentPlayerLocalOnly) ? "cr" : "aCr", hashtable, callBack);
		}
	}

	public void loadBuddyData(List<BVBuddy> buddyList, bool isFirstBuddyRequest, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		List<Hashtable> list = new List<Hashtable>();
		foreach (BVBuddy buddy in buddyList)
		{
			Hashtable hashtable2 = new Hashtable();
			hashtable2["dSiNet"] = buddy.socialAccountType;
			hashtable2["dSiD"] = buddy.socialId;
			list.Add(hashtable2);
		}
		hashtable["bud"] = list;
		// The first buddy request sets cMS, which sendData otherwise sets only while the app is
		// closing or pausing.
		if (isFirstBuddyRequest)
		{
			hashtable["cMS"] = true;
		}
		sendData("bi", hashtable, callBack, failCallBack);
	}

	public void addActionLog(string entry)
	{
		// Entries are queued in the metrics batch rather than sent here, unless DebugManager turns
		// metrics logging off.
		if (!MonoSingletonNoCreate<DebugManager>.instance.dontLogMetrics)
		{
			MonoSingletonNoCreate<BatchManagerControl>.instance.addToMetricsBatchControl(entry);
		}
	}

	public void sendGift(string toNetwork, string toSocialId, int giftType, int value, delegateNetworkData callBack = null)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["gToNet"] = toNetwork;
		hashtable["gToSid"] = toSocialId;
		hashtable["gT"] = giftType;
		hashtable["gV"] = value;
		sendData("sg", hashtable, callBack);
	}

	public void reloadAssetBundles(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		sendData("reAs", hashtable, callBack);
	}

	public void verifyGifts(Hashtable[] gifts, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["g"] = gifts;
		sendData("vg", hashtable, callBack, failCallBack);
	}

	public void getScreenshotAwardStatus(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		sendData("sSsS", hashtable, callBack, failCallBack);
	}

	public void getScreenshotAward(delegateNetworkData callBack = null, delegateNetworkData failCallBack = null)
	{
		Hashtable hashtable = new Hashtable();
		sendData("sSsA", hashtable, callBack, failCallBack);
	}

	public void sendDebugLogToDevs()
	{
		Hashtable hashtable = new Hashtable();
		string empty = string.Empty;
		foreach (string log in MonoSingletonNoCreate<DebugManager>.instance.logs)
		{
			// All plain logs are concatenated into one body, sent as one sde request that sendData
			// moves into form field b.
			empty += log;
		}
		hashtable["dMb"] = empty;
		hashtable["dMt"] = "LOGS";
		sendData("sde", hashtable);
		// A new table is needed because sendData modified the first one in place.
		hashtable = new Hashtable();
		empty = string.Empty;
		foreach (string logsWithStackTrace in MonoSingletonNoCreate<DebugManager>.instance.logsWithStackTraces)
		{
			// Stack-trace logs go in a second, separate sde request.
			empty += logsWithStackTrace;
		}
		hashtable["dMb"] = empty;
		hashtable["dMt"] = "STACK TRACES";
		sendData("sde", hashtable);
	}
}
