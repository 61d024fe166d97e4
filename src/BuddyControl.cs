/*
 * Keeps the player's buddy list in step with the social friends lists and the server.
 * GetBuddyListsRoutine nulls both friends lists, asks each present social control for its list,
 * waits for both to be filled, and rebuilds buddyList from them plus the kept system buddies.
 * LoadBuddyInfo then sends that list to the server, and ApplyBuddyInfo marks which buddies play
 * and at what level. SetBuddyIntervals repeats only the server step, and _requestRunning keeps
 * those repeats from overlapping a running request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Builds the buddy list from the Facebook and Game Center friends lists and asks the game server
/// ("bi") which of them play, at what level. The server's reply "bud" lists
/// {dSiNet, dSiD, dSA alias, pdL level} for each player it knows, and may add system buddies.
/// </summary>
public class BuddyControl : MonoSingleton<BuddyControl>
{
	/// <summary>
	/// Zero or less turns the repeating refresh off; 600 means every ten minutes.
	/// </summary>
	public static int BI_EXPIRE_TIME = 600;
	public static int FULL_LIST_EXPIRE_TIME = 3600;
	public static int SOCIAL_PROFILE_IMAGES_DISABLED = 0;

	/// <summary>
	/// Seconds to wait for the social controls to deliver their lists, and for the server.
	/// </summary>
	private const float LIST_TIMEOUT = 5f;
	private const float SERVER_TIMEOUT = 15f;

	public List<BVBuddy> buddyList;
	public List<FacebookPlayerObj> facebookBuddies;
	public List<GameCenterPlayerObj> gameCenterBuddies;
	public Texture2D defImage;

	/// <summary>
	/// Only the first server request after start or ResetBuddyControl is sent flagged as first.
	/// </summary>
	private bool _isFirstBuddyRequest = true;
	private bool _requestRunning;

	public BVBuddy getBuddyBySocialAccount(string inSocialAccountType, string inSocialId)
	{
		if (buddyList != null)
		{
			foreach (BVBuddy buddy in buddyList)
			{
				// Type and id must both match; the same id under another account type is a
				// different buddy.
				if (buddy.socialAccountType == inSocialAccountType && buddy.socialId == inSocialId)
				{
					return buddy;
				}
			}
		}
		return null;
	}

	public void GetBuddyLists(Action inDone, bool inForceNoCache)
	{
		StartCoroutine(GetBuddyListsRoutine(inDone, inForceNoCache));
	}

	public void SetBuddyIntervals()
	{
		// Cancelling first keeps repeated calls from stacking several repeating refreshes.
		CancelInvoke("RefreshBuddyInfo");
		if (BI_EXPIRE_TIME > 0)
		{
			InvokeRepeating("RefreshBuddyInfo", BI_EXPIRE_TIME, BI_EXPIRE_TIME);
		}
	}

	public void ResetBuddyControl()
	{
		CancelInvoke("RefreshBuddyInfo");
		// Stopping the coroutines drops any pending inDone and would leave _requestRunning set, so
		// it is reset below.
		StopAllCoroutines();
		_requestRunning = false;
		_isFirstBuddyRequest = true;
		buddyList = null;
		facebookBuddies = null;
		gameCenterBuddies = null;
	}

	public void GameResuming()
	{
		GetBuddyLists(null, false);
		SetBuddyIntervals();
	}

	public void PurgeFacebookCacheList()
	{
		// An empty list, not null, so a waiting GetBuddyListsRoutine treats Facebook as delivered.
		facebookBuddies = new List<FacebookPlayerObj>();
		RemoveBuddiesOfType(SocialAccountType.Facebook);
	}

	public void PurgeGameCenterCacheList()
	{
		gameCenterBuddies = new List<GameCenterPlayerObj>();
		RemoveBuddiesOfType(SocialAccountType.GameCenter);
	}

	private void RefreshBuddyInfo()
	{
		if (buddyList != null && !_requestRunning)
		{
			StartCoroutine(LoadBuddyInfo(null));
		}
	}

	private IEnumerator GetBuddyListsRoutine(Action inDone, bool inForceNoCache)
	{
		// Null means not delivered yet; the wait below ends when both lists are set.
		facebookBuddies = null;
		gameCenterBuddies = null;
		if (MonoSingletonNoCreate<FacebookControl>.instance != null)
		{
			MonoSingletonNoCreate<FacebookControl>.instance.RequestBuddyList(inForceNoCache);
		}
		else
		{
			// With no control present the list is set empty at once, so the wait doesn't stall.
			facebookBuddies = new List<FacebookPlayerObj>();
		}
		if (MonoSingletonNoCreate<GameCenterControl>.instance != null)
		{
			MonoSingletonNoCreate<GameCenterControl>.instance.RequestBuddyList(inForceNoCache);
		}
		else
		{
			gameCenterBuddies = new List<GameCenterPlayerObj>();
		}

		float waited = 0f;
		// After five seconds of frame time it goes on anyway; a list still null adds nobody, so
		// that network's buddies drop out of the rebuilt list.
		while ((facebookBuddies == null || gameCenterBuddies == null) && waited < LIST_TIMEOUT)
		{
			waited += Time.deltaTime;
			yield return null;
		}

		BuildBuddyList();
		yield return StartCoroutine(LoadBuddyInfo(inDone));
	}

	/// <summary>
	/// Local-only players get no answer from the server, so they do not ask.
	/// </summary>
	private IEnumerator LoadBuddyInfo(Action inDone)
	{
		if (UserControl.isCurrentPlayerLocalOnly || MonoSingletonNoCreate<NetworkControl>.instance == null)
		{
			if (inDone != null)
			{
				inDone();
			}
			yield break;
		}

		_requestRunning = true;
		bool answered = false;
		bool isFirst = _isFirstBuddyRequest;
		_isFirstBuddyRequest = false;
		MonoSingletonNoCreate<NetworkControl>.instance.loadBuddyData(new List<BVBuddy>(buddyList), isFirst,
			delegate(object dataObj, string binary) {
				answered = true;
				ApplyBuddyInfo(dataObj as Dictionary<string, object>);
			},
			delegate(object dataObj, string binary) {
				answered = true;
				Debug.Log("BuddyControl: buddy info request failed");
			});

		float waited = 0f;
		// If neither callback arrives within 15 seconds, the routine stops waiting and calls
		// inDone anyway.
		while (!answered && waited < SERVER_TIMEOUT)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		_requestRunning = false;
		if (inDone != null)
		{
			inDone();
		}
	}

	private void BuildBuddyList()
	{
		List<BVBuddy> newList = new List<BVBuddy>();
		if (buddyList != null)
		{
			foreach (BVBuddy buddy in buddyList)
			{
				// System buddies come from the server reply, not from a friends list, so they are
				// carried over as they are.
				if (buddy.socialAccountType == SocialAccountType.System)
				{
					newList.Add(buddy);
				}
			}
		}
		AddPlayers(newList, facebookBuddies);
		AddPlayers(newList, gameCenterBuddies);
		buddyList = newList;
	}

	private void AddPlayers<T>(List<BVBuddy> inList, List<T> inPlayers) where T : SocialPlayerObj
	{
		if (inPlayers == null)
		{
			return;
		}
		foreach (T player in inPlayers)
		{
			// buddyList still holds the old list here, so the server-known fields of an existing
			// buddy survive the rebuild.
			BVBuddy old = getBuddyBySocialAccount(player.socialAccountType, player.socialId);
			BVBuddy buddy = new BVBuddy();
			buddy.init(player);
			if (old != null)
			{
				buddy.hasBVille = old.hasBVille;
				buddy.level = old.level;
				buddy.profilePic = old.profilePic;
				buddy.buddyButton = old.buddyButton;
				buddy.UpdateSortStr();
			}
			inList.Add(buddy);
		}
	}

	private void ApplyBuddyInfo(Dictionary<string, object> inData)
	{
		if (inData == null || buddyList == null || !inData.ContainsKey(NTrans.BUDDIES))
		{
			return;
		}
		IList entries = inData[NTrans.BUDDIES] as IList;
		if (entries == null)
		{
			return;
		}
		foreach (object entry in entries)
		{
			Dictionary<string, object> info = entry as Dictionary<string, object>;
			if (info == null || !info.ContainsKey(NTrans.DELTA_SOCIAL_ACCOUNT_TYPE) || !info.ContainsKey(NTrans.DELTA_SOCIAL_ID))
			{
				continue;
			}
			string accountType = info[NTrans.DELTA_SOCIAL_ACCOUNT_TYPE].ToString();
			string socialId = info[NTrans.DELTA_SOCIAL_ID].ToString();
			string alias = info.ContainsKey(NTrans.DELTA_SOCIAL_ALIAS) ? info[NTrans.DELTA_SOCIAL_ALIAS].ToString() : socialId;
			BVBuddy buddy = getBuddyBySocialAccount(accountType, socialId);
			// Players in the reply but not in buddyList are added, built as system players and
			// then given the reply's account type.
			if (buddy == null)
			{
				Dictionary<string, object> playerData = new Dictionary<string, object>();
				playerData["socialId"] = socialId;
				playerData["alias"] = alias;
				playerData["displayName"] = alias;
				buddy = new BVBuddy();
				buddy.init(new SystemPlayerObj(playerData));
				buddy.socialAccountType = accountType;
				buddy.socialAccount.accountType = accountType;
				buddyList.Add(buddy);
			}
			buddy.hasBVille = true;
			int level;
			// The level changes only when the value parses as an int: "12" sets 12, and anything
			// else keeps the old level.
			if (info.ContainsKey(NTrans.PLAYER_DATA_LEVEL) && int.TryParse(info[NTrans.PLAYER_DATA_LEVEL].ToString(), out level))
			{
				buddy.level = level;
			}
			buddy.UpdateSortStr();
		}
	}

	private void RemoveBuddiesOfType(string inSocialAccountType)
	{
		if (buddyList != null)
		{
			// Removes every buddy of that account type only; other types, system buddies included,
			// stay.
			buddyList.RemoveAll(b => b.socialAccountType == inSocialAccountType);
		}
	}
}
