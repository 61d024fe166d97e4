// Stand-in of the Unity engine API: Input, Touch, TouchPhase, KeyCode (touches and keys injected by EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Only these two key codes exist in this stub, whereas Unity's KeyCode has a value for each
	/// key and mouse button.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		internal enum EventKind { Down, Move, Up }

		// Injected events wait here; each finger takes one event per frame, so a tap is Began then Ended.
		static readonly List<(int finger, EventKind kind, Vector2 point)> _pending = new List<(int, EventKind, Vector2)>();
		static readonly List<KeyCode> _pendingKeys = new List<KeyCode>();
		static readonly List<KeyCode> _keysDown = new List<KeyCode>();
		static readonly List<Touch> _touches = new List<Touch>();
		static Vector2 _mouse;

		public static int touchCount => _touches.Count;
		public static Touch[] touches => _touches.ToArray();
		public static Touch GetTouch(int index) => _touches[index];

		public static Vector3 mousePosition => new Vector3(_mouse.x, _mouse.y, 0f);
		/// <summary>
		/// Only button 0 is served, and only from the touch of finger 0, so any other button gives
		/// false here, unlike Unity, which also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && Finger0(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
		public static bool GetMouseButtonDown(int button) => button == 0 && Finger0(t => t.phase == TouchPhase.Began);
		public static bool GetMouseButtonUp(int button) => button == 0 && Finger0(t => t.phase == TouchPhase.Ended);

		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

		static bool Finger0(System.Predicate<Touch> test)
		{
			foreach (Touch t in _touches)
				if (t.fingerId == 0)
					return test(t);
			return false;
		}

		internal static void Inject(int finger, EventKind kind, Vector2 point)
		{
			lock (_pending) _pending.Add((finger, kind, point));
		}

		internal static void InjectKey(KeyCode key)
		{
			lock (_pending) _pendingKeys.Add(key);
		}

		internal static void Clear()
		{
			lock (_pending) { _pending.Clear(); _pendingKeys.Clear(); }
			_keysDown.Clear();
			_touches.Clear();
		}

		internal static void NextFrame()
		{
			_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < _touches.Count; i++)
			{
				Touch t = _touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				_touches[i] = t;
			}
			lock (_pending)
			{
				_keysDown.Clear();
				_keysDown.AddRange(_pendingKeys);
				_pendingKeys.Clear();
				var served = new HashSet<int>();
				for (int e = 0; e < _pending.Count; e++)
				{
					var (finger, kind, point) = _pending[e];
					if (!served.Add(finger))
						continue;
					_pending.RemoveAt(e--);
					Apply(finger, kind, point);
				}
			}
		}

		static void Apply(int finger, EventKind kind, Vector2 point)
		{
			int i = _touches.FindIndex(t => t.fingerId == finger);
			if (finger == 0)
				_mouse = point;
			if (i < 0)
			{
				if (kind == EventKind.Down)
					_touches.Add(new Touch { fingerId = finger, position = point, deltaPosition = Vector2.zero, phase = TouchPhase.Began });
				return;
			}
			Touch t = _touches[i];
			t.deltaPosition = point - t.position;
			t.position = point;
			t.phase = kind == EventKind.Up ? TouchPhase.Ended : t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
			_touches[i] = t;
		}
	}
}
