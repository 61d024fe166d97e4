/*
 * Builds metrics lines and uploads them. record escapes each field and passes the line to
 * NetworkControl.addActionLog, or holds it in the bucket while there is no metrics batch. saveData
 * first moves the bucket into the batch. It then sends the batch and purges it, or writes the
 * cached entries to disk when no server call can be made or the den is not the player's own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Metrics recorder. Each record is one '|'-separated line "kind|bvId|session|utc|fields…" put in
/// the metrics batch; saveData uploads the batch as command "me" ({"batch": [lines]}). Records
/// made before the batch exists wait in a bucket until emptyBucket.
/// </summary>
public static class LoggingControl
{
	/// <summary>
	/// False by default, so nothing is recorded or sent until recordMetrics is set.
	/// </summary>
	private static bool _recordMetrics;
	private static bool _initted;
	private static List<string> _bucket = new List<string>();

	public static bool recordMetrics
	{
		get { return _recordMetrics; }
		set { _recordMetrics = value; }
	}

	public static void init(Action done)
	{
		if (!_initted)
		{
			_initted = true;
			// This runs only on the first init, and it can only switch metrics off. done is called
			// on every call.
			if (MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
			{
				_recordMetrics = false;
			}
		}
		done();
	}

	/// <summary>
	/// This is looked up on each use, so it is null until BatchManagerControl exists and returns
	/// the batch once it does.
	/// </summary>
	private static LogEntryBatchControl batchControl
	{
		get
		{
			BatchManagerControl manager = MonoSingletonNoCreate<BatchManagerControl>.instance;
			return manager != null ? manager.metricsBatchControl : null;
		}
	}

	public static void saveData(float deltaTime = 0)
	{
		if (!_recordMetrics || batchControl == null)
		{
			return;
		}
		// Bucketed lines join the batch before it is read, so they go out in this upload.
		emptyBucket();
		if (!InternetConnectionControl.canAttemptServerCall() || !UserControl.IsMyDen)
		{
			batchControl.writeCachedLogEntriesToDisk();
			return;
		}
		List<string> entries = batchControl.getAllEntries();
		if (entries.Count <= 0)
		{
			return;
		}
		Hashtable dataObj = new Hashtable();
		dataObj["batch"] = entries;
		MonoSingletonNoCreate<NetworkControl>.instance.sendData(CTrans.METRICS, dataObj);
		batchControl.purgeDataObjs();
	}

	public static void emptyBucket()
	{
		if (batchControl == null || _bucket.Count == 0)
		{
			return;
		}
		// Lines keep the order in which they were recorded.
		foreach (string entry in _bucket)
		{
			MonoSingletonNoCreate<NetworkControl>.instance.addActionLog(entry);
		}
		_bucket.Clear();
	}

	private static void record(string kind, params object[] fields)
	{
		if (!_recordMetrics)
		{
			return;
		}
		// The cast truncates the time, so 12.9 seconds is written as 12.
		string entry = kind + "|" + UserControl.bvIdOfCurrentPlayer + "|" + SceneControl.sessionId + "|" + ((long)EpochUtils.getNowUTCSeconds()).ToString();
		foreach (object field in fields)
		{
			// "|" becomes "/" and line breaks become spaces, so each field stays one field on one
			// line. A null field still takes its place as an empty field, keeping later fields in
			// position.
			entry += "|" + (field == null ? string.Empty : field.ToString().Replace("|", "/").Replace("\n", " ").Replace("\r", " "));
		}
		if (batchControl == null)
		{
			_bucket.Add(entry);
		}
		else
		{
			MonoSingletonNoCreate<NetworkControl>.instance.addActionLog(entry);
		}
	}

	public static void logDeviceInfo()
	{
		record("device", SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.deviceUniqueIdentifier, ConfControl.appVersion);
	}

	public static void logCurrencyAction(LogCurrencyType currency, int amount, int newBalance, LogCurrencySourceType sourceType, LogCurrencySourceId sourceId, string defID)
	{
		record("currency", currency, amount, newBalance, sourceType, sourceId, defID);
	}

	public static void logInventoryAction(int guid, LogInvItemType itemType, string defID, LogInvAction action, int cost = 0, int targetGuid = -1)
	{
		record("inventory", guid, itemType, defID, action, cost, targetGuid);
	}

	public static void logErrorAction(ErrorType errorType, object errorObj, string message, string stackTrace)
	{
		record("error", errorType, errorObj, message, stackTrace);
	}

	public static void logGoalAction(string defID)
	{
		record("goal", defID);
	}

	public static void logLevelAction(LogLevelType levelType, int guid, int level)
	{
		record("level", levelType, guid, level);
	}

	public static void logCheatingAction(CheatingType cheatingType, CheatingPunishmentType punishment, int count, double amount, double total)
	{
		record("cheat", cheatingType, punishment, count, amount, total);
	}

	public static void logInAppPurchases(string itemId, string productId)
	{
		record("iap", itemId, productId);
	}
}
