using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static analytics recorder. Screen (modal), card and event entries are formatted by URIObj,
/// queued through the analytics batch control and later sent over AsyncSocket to the host and port
/// taken from ConfControl.AnalyticsURL.
/// </summary>
public class AnalyticsControl
{
	static int _port;
	public static bool recordAnalytics = false;
    public static bool recordModalAndCardAnalytics = false;
    const byte TYPE_NORMAL = 0;
    const byte TYPE_POP = 1;
    const byte TYPE_EVENT = 2;
    const int BATCH_SIZE = 50;
	
	static bool _initted;
		
	static Stack<URIObj> _stackModal;
	static Stack<URIObj> _stackCards;
	// this is used to track modals that are not pushed/popped
	static URIObj _lastModalURI;
    static URIObj _lastCardURI;

	static int _prevDuration;
	
	// we specifically setup a AsyncSocket because we need to uniquify the connection (vs. just opnening the connection every send call)
	static AsyncSocket _sock;
	
	static LogEntryBatchControl _analyticsBatchControl;

	static string _url = null;

	/// <summary>
	/// Setup runs only on the first call, but the player identifier is refreshed and callBack
	/// invoked on every call. The URL must contain a ':' followed by an integer port, or int.Parse
	/// throws.
	/// </summary>
	public static void init(string playerBVIdentifier, System.Action callBack)
	{
		if (!_initted)
        {
			if(MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage) {
				// always force to be disabled for testing
				recordAnalytics = false;
				recordModalAndCardAnalytics = false;
			}
			
			_initted = true;
			
			_stackModal = new Stack<URIObj>();
			_stackCards = new Stack<URIObj>();
				
				string url = ConfControl.AnalyticsURL; 
				int index = url.LastIndexOf (":");
				_url = url.Substring (0, index);
				_port = int.Parse (url.Substring (index + 1, url.Length -1 - index));

            _analyticsBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.analyticsBatchControl;
		}
					
		URIObj.playerBVIdentifier = playerBVIdentifier;
		
		// callback when done initing
		callBack();
	}
	
	/// <summary>
	/// If offline, or viewing another player's den, entries are only cached to disk. Otherwise
	/// every entry is sent in sockets of up to BATCH_SIZE entries, and the store is then purged.
	/// </summary>
	public static void saveData(float deltaTime = 0)
	{
		if (!recordAnalytics)
			return;		
		
		if(_analyticsBatchControl == null)
        {
            Debug.LogError("null analytics batch control");
            return;
        }
		
		if ( (!InternetConnectionControl.canAttemptServerCall()) ||
				(!UserControl.IsMyDen) )
		{
			// cache out data if possible (and not in friend State)
			_analyticsBatchControl.writeCachedLogEntriesToDisk();					
			return;
		}
		
		List<string> logEntries = _analyticsBatchControl.getAllEntries();
		if (logEntries == null || logEntries.Count <= 0)
		{
			return;
		}
		
		// send batch in chunks (MTU setting is apparently 1500 bytes
		int chunks = 0;
		string currBatch = string.Empty;
		foreach (string currString in logEntries)
		{
			// A stored entry may hold several records joined by '|'; each '|' becomes a newline.
			// With 120 entries, the sends carry 50, 50 and then 20 entries.
			currBatch = currBatch + currString.Replace("|","\n") + "\n";

			++chunks;
			if (chunks >= BATCH_SIZE)
			{
				sendBatch(currBatch);
				currBatch = string.Empty;
				chunks = 0;
			}
		}
		// send remaining
		sendBatch(currBatch);
		
		// clear logs -- they should all be saved at this point
		_analyticsBatchControl.purgeDataObjs();
	}

	/// <summary>
	/// Each call creates a new AsyncSocket, and _sock holds only the most recent one.
	/// </summary>
	static void sendBatch(string batch)
	{
		// per socket
		_sock = new AsyncSocket(_url, _port, batch);	
	}
	
	static void addToBatch(string entry)
	{
		if (!recordAnalytics)
			return;	
		
		if (_analyticsBatchControl == null){
            Debug.LogError("null analytics batch control");
            return;
        }
		
		_analyticsBatchControl.addEntryToBatch(string.Empty,entry);
	}
	
	/// <summary>
	/// Closes the previous modal entry, recording its duration, and opens a new one. A modal's
	/// entry is written only once the next trackModal call arrives.
	/// </summary>
	public static void trackModal(string pageURI, bool pop = false)
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;		
		
		// old analytics entry entry
		if (_lastModalURI != null)
		{
			_lastModalURI.calculateDuration();
			addToBatch(_lastModalURI.getURIFormatted());
		}

		// create a new "last" modal uri
		_lastModalURI = new URIObj();	
		_lastModalURI.init(pageURI, pop ? TYPE_POP : TYPE_NORMAL, false);
	}

	public static void trackCard(string pageURI, bool pop = false)
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;		
		
		// old analytics entry entry
		if (_lastCardURI != null)
		{
			_lastCardURI.calculateDuration();
			addToBatch(_lastCardURI.getURIFormatted());

		}

		// create a new "last" modal uri
		_lastCardURI = new URIObj();	
		_lastCardURI.init(pageURI, pop ? TYPE_POP : TYPE_NORMAL, true);
    }
	
	public static void trackEvent(string pageURI)
	{
		if (!recordAnalytics)
			return;	
		
		URIObj uri = new URIObj();
		uri.init(pageURI, TYPE_EVENT, true);
		
		addToBatch(uri.getURIFormatted());
    }
	
	/// <summary>
	/// Pushes the current modal onto the stack so popModal can track it again later as a pop
	/// (TYPE_POP).
	/// </summary>
	public static void pushModal()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;

		if (_stackModal != null && _lastModalURI != null)
		{
			_stackModal.Push(_lastModalURI);
		}
	}
	
	public static void popModal()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;			
		
		if (_stackModal != null && _stackModal.Count > 0)
		{
			URIObj uri = _stackModal.Pop();

			trackModal(uri.fullURI, true);
		}
	}
	
	public static void pushCard()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;
		
		if (_stackCards != null && _lastCardURI != null)
		{
			_stackCards.Push(_lastCardURI);
		}
	}
	
	public static void popCard()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;
		
		if (_stackCards != null && _stackCards.Count > 0)
		{
			URIObj uri = _stackCards.Pop();

			trackCard(uri.fullURI, true);
		}
	}
	
	// strip off any cards that are within play card
	public static void flushModal()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;
		
		while (_stackModal.Count > 0)
		{
			URIObj uri = _stackModal.Pop();

			if (uri.fullURI == "/playModal")
			{
				// done!
				_stackModal.Push(uri);
				return;
			}
		}
		
		// fell through -- hard reset
		trackModal("/playModal", false);
	}
	
	// strip off any modals that are within play card
	public static void flushCard()
	{
		if (!recordAnalytics || !recordModalAndCardAnalytics)
			return;
		
		while (_stackCards.Count > 0)
		{
			URIObj uri = _stackCards.Pop();

			if (uri.fullURI == "/playCard")
			{
				// done!
				_stackCards.Push(uri);
				return;
			}
		}
		
		// fell through -- hard reset
		trackCard("/playCard", false);
	}
	
	// These functions are implemented here because we cannot dynamically link to system USER_AGENT parameters
	// from inside analytics control (which would be preferenable for consistency)
	public static void sendIncompatibleDeviceAnalytic()
	{		
		// Sent directly rather than batched, so it is recorded even while recordAnalytics is
		// false. The fields follow getURIFormatted's order, with duration fixed at "-1".
		string entry = new string(("UDID_" + UnityEngine.SystemInfo.deviceUniqueIdentifier + "|" + SceneControl.sessionId.ToString () + "|" + ((long) EpochUtils.getNowUTCSeconds()).ToString () + "|" + "-1" + "|" + "/cantPlay" + "|" + "IncompatDevice/" + UnityEngine.SystemInfo.deviceModel + "/" + UnityEngine.SystemInfo.deviceType + "|" + TYPE_EVENT + "\n").ToCharArray());
		sendBatch(entry);
	}

	public static void sendNeedGameCenterAnalytic()
	{		
		string entry = new string(("UDID_" + UnityEngine.SystemInfo.deviceUniqueIdentifier + "|" + SceneControl.sessionId.ToString () + "|" + ((long) EpochUtils.getNowUTCSeconds()).ToString () + "|" + "-1" + "|" + "/cantPlay" + "|" + "Gamecenter" + "|" + TYPE_EVENT + "\n").ToCharArray());
		sendBatch(entry);
	}
}

/// <summary>
/// A single analytics record: id|session|UTC seconds|duration|URI|param|type.
/// </summary>
public class URIObj
{
	public static string playerBVIdentifier;
	string _URI;
	string _param;
	string _timestampUTCSec;
	string _sessionId;
	string _duration;
	long _creationMS;
	byte _type;
	
	string _fullURI;
	public string fullURI{get{return _fullURI;}}
	
	static readonly char[] _delimiter = new char[1]{'#'};
	
	public void init(string fullURI, byte type, bool isCard = false)
	{
		_sessionId = SceneControl.sessionId.ToString();
		_timestampUTCSec = ((long) EpochUtils.getNowUTCSeconds()).ToString();
		_creationMS = (long)(Time.time*1000.0f);
		_duration = "0";
		
		// stripping out any invalid delimters
		fullURI = fullURI.Replace("'", string.Empty);
		fullURI = fullURI.Replace(" ", string.Empty);
		
		// if there is any illegal INTERNAL name chars, also replace
		fullURI = fullURI.Replace(",", "x");
		fullURI = fullURI.Replace(";", "x");
		fullURI = fullURI.Replace("\\", "x");
		fullURI = fullURI.Replace("\"", "x");
		fullURI = fullURI.Replace("'", "x");
		
		// store for local debugging
		_fullURI = fullURI;
		
		// split full uri
		string[] parts = fullURI.Split(_delimiter);
		_URI = parts[0];
        _param = parts.Length > 1 ? parts[1] : string.Empty;

        _type = type;
	}

	public void calculateDuration()
	{
		// Duration is counted in tenths of a second since init. For example, 2350 ms elapsed gives
		// 23.5, which Math.Round turns into "24" (banker's rounding).
		_duration = System.Math.Round((double)((Time.time*1000.0f - _creationMS)/100.0f)).ToString();
	}
	
	public string getURIFormatted()
	{
		return	playerBVIdentifier + "|" + 
				_sessionId + "|" + 
				_timestampUTCSec + "|" + 
				_duration + "|" + 
				_URI + "|" + 
				_param + "|" + 
                _type;
	}

}
