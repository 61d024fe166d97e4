/*
 * Runs registered callbacks from this component's Update, using two static lists that outlive any
 * one instance until Reset or DeInit clears them. Time entries add up deltaTime until their
 * interval is reached. Frame entries count frames to N while still summing time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed and every-N-frames callbacks, driven by this object's Update. Each callback receives the
/// seconds elapsed since its previous call. Registering the same delegate again is ignored;
/// removal matches by delegate equality.
/// </summary>
public class IntervalControl : MonoSingletonNoCreate<IntervalControl>
{
	private class Entry
	{
		public Action<float> callBack;
		public float interval;
		public int everyNFrames;
		public float elapsed;
		public int frames;
	}

	private static List<Entry> _timeCallBacks = new List<Entry>();
	private static List<Entry> _frameCallBacks = new List<Entry>();

	/// <summary>
	/// Seconds of zero or less make the entry fire on every frame.
	/// </summary>
	public static void registerTimeCallBack(Action<float> cb, float seconds, bool flag = false)
	{
		if (Find(_timeCallBacks, cb) == null)
		{
			Entry entry = new Entry();
			entry.callBack = cb;
			entry.interval = seconds;
			_timeCallBacks.Add(entry);
		}
	}

	public static void removeTimeCallBack(Action<float> cb)
	{
		// For a delegate never registered, Find returns null and Remove simply returns false.
		_timeCallBacks.Remove(Find(_timeCallBacks, cb));
	}

	public static void registerFrameCallBack(Action<float> cb, int everyNFrames, bool flag = false)
	{
		if (Find(_frameCallBacks, cb) == null)
		{
			Entry entry = new Entry();
			entry.callBack = cb;
			// Clamped, so zero or negative counts mean every frame; 3 fires on frames 3, 6 and 9.
			entry.everyNFrames = Mathf.Max(1, everyNFrames);
			_frameCallBacks.Add(entry);
		}
	}

	public static void removeFrameCallBack(Action<float> cb)
	{
		_frameCallBacks.Remove(Find(_frameCallBacks, cb));
	}

	public void Reset()
	{
		_timeCallBacks.Clear();
		_frameCallBacks.Clear();
	}

	public void DeInit()
	{
		Reset();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		// The snapshot lets callbacks add or remove entries; Contains skips any removed earlier in
		// this same pass.
		foreach (Entry entry in _timeCallBacks.ToArray())
		{
			entry.elapsed += dt;
			if (entry.elapsed >= entry.interval && _timeCallBacks.Contains(entry))
			{
				// Overshoot is not carried over: with a 1 s interval and 0.4 s frames, the call
				// gets 1.2 and counting restarts at 0.
				float elapsed = entry.elapsed;
				entry.elapsed = 0f;
				Call(entry, elapsed);
			}
		}
		foreach (Entry entry in _frameCallBacks.ToArray())
		{
			entry.elapsed += dt;
			entry.frames++;
			if (entry.frames >= entry.everyNFrames && _frameCallBacks.Contains(entry))
			{
				float elapsed = entry.elapsed;
				entry.elapsed = 0f;
				entry.frames = 0;
				Call(entry, elapsed);
			}
		}
	}

	private static void Call(Entry entry, float elapsed)
	{
		try
		{
			// Exceptions are logged, so one failing callback does not stop the rest of the pass.
			entry.callBack(elapsed);
		}
		catch (Exception e)
		{
			Debug.LogError("IntervalControl callback " + entry.callBack.Method.Name + " failed: " + e);
		}
	}

	private static Entry Find(List<Entry> list, Action<float> cb)
	{
		foreach (Entry entry in list)
		{
			// Delegates are equal when they share target and method, so removal needs an equal
			// delegate.
			if (entry.callBack == cb)
			{
				return entry;
			}
		}
		return null;
	}
}
