using System;
using BVModels;
using BVSerializer;
using UnityEngine;

public static class SerializerUtil
{
	public static string serializeGlobalState(GlobalState globalState)
	{
		return ValueObjectJson.Write(globalState);
	}

	/// <summary>
	/// An empty text is a brand-new player and gives a fresh state; text that does not parse gives
	/// null.
	/// </summary>
	public static GlobalState deserializeGlobalState(string data)
	{
		if (string.IsNullOrEmpty(data) || data.Trim().Length == 0)
		{
			return new GlobalState();
		}
		try
		{
			return (GlobalState)ValueObjectJson.Read(data, typeof(GlobalState));
		}
		catch (Exception e)
		{
			Debug.LogError("SerializerUtil.deserializeGlobalState() unreadable state: " + e.Message);
			return null;
		}
	}
}
