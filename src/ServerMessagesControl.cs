/*
 * Collects message dictionaries sent by the server and applies each one to game systems by its
 * numeric type under key cMt, with the payload under cMm. queueClientMessages feeds one of two
 * lists: the main queue when no pass is running, or a pending list while one is.
 * RequestParseMessages registers a completion callback and starts a pass, either at once or after
 * a 2.5 second coroutine delay once the game is fully loaded. A pass handles every queued message,
 * then drains pending messages with another pass, and only when nothing is left does it run the
 * callbacks and lower the processing flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerMessagesControl : MonoSingletonNoCreate<ServerMessagesControl> 
{
	/// <summary>
	/// Messages the next pass will handle; after each pass it is replaced with a new list rather
	/// than cleared.
	/// </summary>
	List<object> _clientMessages;
	/// <summary>
	/// Messages that arrived while processing was true, including during the 2.5 second delay; each
	/// pass moves them into _clientMessages and parses again.
	/// </summary>
	List<object> _pendingMessagesFromLock;
	
	/// <summary>
	/// True from the moment RequestParseMessages starts a pass until the callbacks have run; while
	/// true, queueClientMessages diverts to the pending list and further requests only add
	/// callbacks.
	/// </summary>
	bool processing = false;
	/// <summary>
	/// Raised as soon as a new-client message carrying fR is seen; only Reset lowers it.
	/// </summary>
	bool waitingForInput = false;	// don't show new versions twice.
	/// <summary>
	/// Callbacks waiting for the current pass to finish; created lazily in RequestParseMessages,
	/// run in insertion order and then replaced with an empty list.
	/// </summary>
	List<Action> _processCallBacks;
	
	/// <summary>
	/// Raised when a new-client message has fR equal to ncA; Reset lowers it.
	/// </summary>
	public static bool newClientAvailable = false;
	
	public override void InitFromSingleton()
	{
		Reset();
	}
	
	//-------------------------------------------------
	public void Reset()
	{
		// Drops any queued and pending messages without handling them; _processCallBacks is left
		// as it is.
		newClientAvailable = false;
		processing = false;
		waitingForInput = false;
		_clientMessages = new List<object>();
		_pendingMessagesFromLock = new List<object>();
	}
	
	//------------------------------------------------
	public void queueClientMessages(List<object> newMessages)
	{
		// An empty list changes nothing. Each element is cast to a dictionary as it is enumerated,
		// so a non-dictionary element throws InvalidCastException and stops the copy partway.
		if (newMessages.Count > 0)
		{
			if (processing == false)
			{
				foreach (Dictionary<string, object> msg in newMessages)
				{
					_clientMessages.Add(msg);
				}
			}
			else
			{
				// lock event while processing for MP safety
				foreach (Dictionary<string, object> msg in newMessages)
				{
					_pendingMessagesFromLock.Add(msg);
				}
			}
		}
	}

	//---------------------------------------------
	public void RequestParseMessages(Action callBack = null, bool delay = true)
	{
		if (_processCallBacks == null) {
			_processCallBacks = new List<Action>();
		}
		
		// The callback is added only if an equal delegate (same method and target) is not already
		// waiting, so repeated requests with one handler run it once.
		if ((callBack != null) && (new List<Action>(_processCallBacks).Contains(callBack) == false)) {
			_processCallBacks.Add(callBack);
		}
		
		// While a pass is already running, the request only registers its callback, which that
		// pass runs when it ends.
		if (processing == false)
		{
			processing = true;
			
			// The delay applies only once the game is fully loaded; before then, or with delay
			// false, parsing runs synchronously inside this call.
			if (delay && SceneControl.gameFullyLoaded) {
				StartCoroutine(delayProcess());
			}
			else {
				parseServerMessages();
			}
		}
	}
	
	//---------------------------------------------
	System.Collections.IEnumerator delayProcess()
	{
		// Messages queued during this wait go to the pending list, because processing is already
		// true.
		yield return new WaitForSeconds(2.5f); 
		parseServerMessages();
	}
	
	//-------------------------------------------------
	private void parseServerMessages()
	{
		if (_clientMessages != null && _clientMessages.Count > 0)
		{
			foreach (Dictionary<string, object> serverMessage in _clientMessages)
			{
				// Each message has its own try block, so one malformed message is logged and the
				// loop moves on to the next.
				try
				{
					if ((serverMessage == null) || (serverMessage.ContainsKey("cMt") == false) || (serverMessage["cMt"] == null)) {
						continue;
					}
					
					// Any value whose text parses as an int is accepted; text that does not parse
					// throws and is caught below.
					int msgType = int.Parse(serverMessage["cMt"].ToString());
					
					if (msgType == -1) {
						continue;
					}
					
					switch ((ClientMessageTypeEnum)msgType)
					{
						case ClientMessageTypeEnum.MESSAGE_TYPE_GEM_BONUS:	
							MonoSingleton<GemSpawner>.instance.gemSpawnBonus = true;
							break;
							
						case ClientMessageTypeEnum.MESSAGE_TYPE_STARS_TO_GIVE:
							// Needs cMm to be a dictionary holding a cMnS count; otherwise the
							// message is ignored.
							if ((serverMessage["cMm"] is Dictionary<string, object>) && (serverMessage["cMm"] as Dictionary<string, object>).ContainsKey("cMnS"))
							{
								int numStars = int.Parse((serverMessage["cMm"] as Dictionary<string, object>)["cMnS"].ToString());
								MonoSingletonNoCreate <GiftingControl>.instance.addAward(numStars);
							}
							break;
						
						case ClientMessageTypeEnum.MESSAGE_TYPE_DAILY_BONUS:
							if ((serverMessage["cMm"] is Dictionary<string, object>) && (serverMessage["cMm"] as Dictionary<string, object>).ContainsKey("cMBl"))
							{
								try {
									// The server value is shifted down by one before display, e.g.
									// cMBl 3 becomes 2; failures here go to the silent exception
									// handler instead of the outer log.
									DailyBonusControl.ShowDailyBonus(int.Parse((serverMessage["cMm"] as Dictionary<string, object>)["cMBl"].ToString())-1);
								}
								catch (Exception e) {
									MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e, this);
								}
							}
							break;
							
						case ClientMessageTypeEnum.MESSAGE_TYPE_SHARE_SCREEN_SHOT_BONUS:
							if ((serverMessage["cMm"] is Dictionary<string, object>) && (serverMessage["cMm"] as Dictionary<string, object>).ContainsKey("cMBl"))
							{
								int reward = int.Parse((serverMessage["cMm"] as Dictionary<string, object>)["cMBl"].ToString());
								// The star amount shown in the popup comes from the gift
								// definition looked up here; the popup is queued, not shown at
								// once.
								GiftDef gDef = MonoSingleton<QuestData>.instance.GetGiftDefWithID("0x52e6d78500b00000"); 
								int giveStars = gDef.giveStars;
								SequentialPopupItem item = new SequentialPopupItem();
								item.seqType = SequentialPopupType.StarRewardFromFacebookAction;
								item.value = giveStars;
								item.titleText = "Here's Your Reward";
								item.dialogText = "Thanks for helping us\nspread the word";
								MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(item);
							}
							break;
							
						case ClientMessageTypeEnum.MESSAGE_TYPE_GIFT:	
							if (serverMessage["cMm"] is Dictionary<string, object>)
							{
								MonoSingletonNoCreate<GiftingControl>.instance.addGift((Dictionary<string, object>)serverMessage["cMm"]);
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_SYSTEM_PROPERTIES:
							if (serverMessage is Dictionary<string, object>)
							{
								// Each known key sets one runtime setting and unknown keys are
								// ignored. Boolean keys cast the value directly, so a non-bool
								// value throws and the rest of this message's keys are skipped.
								foreach (KeyValuePair<string, object> kvp3 in (Dictionary<string, object>) serverMessage["cMm"])
								{
									switch (kvp3.Key) 
									{
										case "sePA":
											MonoSingletonNoCreate<DebugManager>.instance.showServerErrorPopups = (bool)kvp3.Value;
											break;
										case "cePA":
											MonoSingletonNoCreate<DebugManager>.instance.showClientErrorPopups = (bool)kvp3.Value;
											break;
										case "chPA":
											MonoSingletonNoCreate<DebugManager>.instance.showCheaterPopups = (bool)kvp3.Value;
											break;
										case "afA":
											AnalyticsControl.recordAnalytics = (bool)kvp3.Value;
											break;
										case "mfA":
											LoggingControl.recordMetrics = (bool)kvp3.Value;
											break;
										case "svToDsk":
											MonoSingleton<DataStateControl>.instance.toggleDiskIntervalRate(int.Parse(kvp3.Value.ToString()));
											break;
										case "svToNet":
											MonoSingleton<DataStateControl>.instance.toggleNetworkIntervalRate(int.Parse(kvp3.Value.ToString()));
											break;
										case "svToStat":
											MonoSingleton<DataStateControl>.instance.toggleMetricAnalyticIntervalRate(int.Parse(kvp3.Value.ToString()));
											break;
										case "biRt":
											// Both expiry settings reapply the buddy intervals
											// right after the static value changes.
											BuddyControl.BI_EXPIRE_TIME = int.Parse(kvp3.Value.ToString());
											MonoSingleton<BuddyControl>.instance.SetBuddyIntervals();
											break;
										case "blRt":
											BuddyControl.FULL_LIST_EXPIRE_TIME = int.Parse(kvp3.Value.ToString());
											MonoSingleton<BuddyControl>.instance.SetBuddyIntervals();
											break;
										case "disPImg":
											BuddyControl.SOCIAL_PROFILE_IMAGES_DISABLED = int.Parse(kvp3.Value.ToString());
											break;
									}
								}
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_GIFT_BLACKLIST:
							if (serverMessage is Dictionary<string, object> && serverMessage.ContainsKey("cMm") && serverMessage["cMm"] is List<object>) {
								MonoSingletonNoCreate<GiftingControl>.instance.setGiftingPermissionsBlackList((List<object>)serverMessage["cMm"]);
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_ASSET_BUNDLES:
							if (UserControl.IsMyDen && serverMessage is Dictionary<string, object> && MonoSingleton<AssetBundleControl>.instance.assetVersions != null) {
								bool refreshAssets = false;
								
								foreach (KeyValuePair<string, object> kvp2 in (Dictionary<string, object>) serverMessage["cMm"])
								{
									string fullKeyName = MonoSingleton<AssetBundleControl>.instance.translateAssetName(kvp2.Key);
									Debug.Log("***XX  fullKeyName=" + fullKeyName + "   kvp2.Key=" + kvp2.Key);
									
									// A stored version must equal the translated name followed by
									// the server value: for name X and value 12 the stored string
									// must be X12. A missing entry or any other string marks a
									// refresh.
									if (MonoSingleton<AssetBundleControl>.instance.assetVersions.ContainsKey(fullKeyName) == false || MonoSingleton<AssetBundleControl>.instance.assetVersions[fullKeyName] != fullKeyName + kvp2.Value) {
										bool contains = MonoSingleton<AssetBundleControl>.instance.assetVersions.ContainsKey(fullKeyName);
										string assetVersion = contains ? MonoSingleton<AssetBundleControl>.instance.assetVersions[fullKeyName] : String.Empty;
										Debug.LogError("*** ERROR ERROR ERROR --- TAKE SCREENSHOT!!!!  ---  count=" + MonoSingleton<AssetBundleControl>.instance.assetVersions.Count + "  contains=" + contains + "  assetVersion=" + assetVersion + "  fullKeyName=" + fullKeyName + "  kvp2.Value=" + kvp2.Value);
										refreshAssets = true;
									}
								}
								
								// One popup covers all mismatches; its OK button calls
								// reloadState. Nothing is shown if the Warning prefab is not
								// found.
								if (refreshAssets) {
									Popup_OK_Dialog newVersionAlert = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
									if (newVersionAlert != null) {
										newVersionAlert.dialogText = "An update to Tunnel Town has been downloaded.  Your game has been saved and will now restart.";
										newVersionAlert.okReleasedCallBack = reloadState;
										HUDManager.instance.ShowPopup("Warning", false, false);
									}
								}
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_NEWSPAPER:
							if (serverMessage is Dictionary<string, object>) {
								// npU sets the news URL and npV the version; the newspaper is
								// offered only once the game is fully loaded.
								foreach (KeyValuePair<string, object> kvp in (Dictionary<string, object>) serverMessage["cMm"])
								{
									if (kvp.Key == "npU") {
										ConfControl.NewsURL = (string)kvp.Value;
									}
									else if (kvp.Key == "npV") {
										ConfControl.newsVersion = kvp.Value.ToString();
									}
								}
								
								if (SceneControl.gameFullyLoaded) {
									HTMLManager.showNewspaperIfNew();
								}
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_FEEDBACK:
							// cMm is cast to string, so a non-string payload throws and is caught
							// by the per-message handler; an empty string leaves the URL
							// unchanged.
							if (serverMessage is Dictionary<string, object> && string.IsNullOrEmpty((string)serverMessage["cMm"]) == false) {
								ConfControl.FeedbackURL = (string)serverMessage["cMm"];
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_SUPPORT:
							if (serverMessage is Dictionary<string, object> && string.IsNullOrEmpty((string)serverMessage["cMm"]) == false) {
								ConfControl.SupportURL = (string)serverMessage["cMm"];
							}
							break;
						case ClientMessageTypeEnum.MESSAGE_TYPE_NEW_CLIENT:
							// waitingForInput is raised whenever fR is present, even when its
							// value is not ncA, so later new-client messages are ignored until
							// Reset.
							if (SceneControl.gameFullyLoaded && waitingForInput == false && serverMessage is Dictionary<string, object>) {
								Dictionary<string,object> content = serverMessage["cMm"] as Dictionary<string,object>;
								if (content.ContainsKey("fR")) {
									waitingForInput = true;
									if ((string)content["fR"] == "ncA") {
										if(content.ContainsKey("aU")) {
											ConfControl.AppUpdateURL = (string)content["aU"];
										}
										
										MonoSingletonNoCreate<SplashScreen>.instance.Show(true);
										newClientAvailable = true;
										MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem() {
											seqType = SequentialPopupType.SplashSingleButton,
											titleText = "Update Available",
											dialogText = "A new version of Tunnel Town is required to play.  Tap OK to update through the App Store.",
											buttonText = "OK",
											okReleasedCallback = OnNewVersionClicked,
											saveMe = false,
											closeOnOkReleased = false
										}, true);
										// This return leaves the whole pass: later messages in
										// this batch are not handled, the queue is not replaced,
										// callbacks do not run and processing stays true, so later
										// messages collect in the pending list.
										return;
									}
								}
							}
							break;
						default:
							break;	//do nothing
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("ServerMessagesControl.parseServerMessages msg: " + ex.Message + "\nstack:" + ex.StackTrace + " \ne: " + ex);
				}

			}
			
			// Handled messages are dropped here before pending ones are merged in.
			_clientMessages = new List<object>();
			
			if ((_pendingMessagesFromLock != null) && _pendingMessagesFromLock.Count > 0) {
				foreach (Dictionary<string, object> msg in _pendingMessagesFromLock)
				{
					_clientMessages.Add(msg);
				}
				
				_pendingMessagesFromLock = new List<object>();
				// The recursion drains messages that arrived during this pass; callbacks and the
				// processing reset happen only in the innermost pass that finds nothing pending.
				parseServerMessages();
			}
			else if (_processCallBacks != null) {
				foreach (Action item in _processCallBacks) {
					item();
				}
				
				_processCallBacks = new List<Action>();
				
				processing = false;
			}
			
			// Runs after every pass that handled messages, nested ones included.
			if (SceneControl.gameFullyLoaded) {
				MonoSingletonNoCreate<GiftingControl>.instance.processGifts();
			}
		}
		else if ((_pendingMessagesFromLock != null) && _pendingMessagesFromLock.Count > 0) {
			// A copy of the pending list becomes the new queue before the pending list is reset
			// and parsed.
			_clientMessages = new List<object>(_pendingMessagesFromLock);
			_pendingMessagesFromLock = new List<object>();
			parseServerMessages();
		}
		else if (_processCallBacks != null) {
			// No queued and no pending messages: callbacks run and are discarded, and processing
			// is lowered so the next request starts a new pass.
			foreach (Action item in _processCallBacks) {
				item();
			}
			
			_processCallBacks = new List<Action>();
			
			processing = false;
		}
	}

	//---------------------------------------------
	void reloadState()
	{
		SceneControl.LoadScene(TTScene.MainMenu);
	}
	
	//---------------------------------------------
	void OnNewVersionClicked()
	{
		// Opens whatever AppUpdateURL holds, including a value taken from the new-client message's
		// aU key.
		Application.OpenURL(ConfControl.AppUpdateURL);
	}
}
