// Stand-in of the Loom threading utility: actions run on a worker thread, and actions queued back to the frame loop.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
	static readonly List<Action> _queue = new List<Action>();
	static Loom _current;

	// Called on the main thread; makes sure the object that runs the queue exists.
	public static void RunAsync(Action action)
	{
		if (_current == null)
		{
			GameObject go = new GameObject("Loom");
			DontDestroyOnLoad(go);
			_current = go.AddComponent<Loom>();
		}
		ThreadPool.QueueUserWorkItem(state =>
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		});
	}

	// Safe from any thread; the action runs in the Update of a later frame, in queue order.
	public static void QueueOnMainThread(Action action)
	{
		lock (_queue)
		{
			_queue.Add(action);
		}
	}

	public void Update()
	{
		Action[] actions;
		lock (_queue)
		{
			actions = _queue.ToArray();
			_queue.Clear();
		}
		foreach (Action action in actions)
		{
			action();
		}
	}
}
