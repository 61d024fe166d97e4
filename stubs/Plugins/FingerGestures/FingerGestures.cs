// Stand-in of the FingerGestures plug-in: per-finger phase and position, read from the engine's Input touches.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
	public enum FingerPhase { None, Began, Moved, Stationary, Ended }

	public class Finger
	{
		public int Index { get; internal set; }
		public FingerPhase Phase { get; internal set; }
		public Vector2 Position { get; internal set; }
		public Vector2 DeltaPosition { get; internal set; }

		public bool IsDown
		{
			get { return Phase != FingerPhase.None && Phase != FingerPhase.Ended; }
		}
	}

	static readonly FingerGestures _instance = new FingerGestures();
	static readonly Finger[] _fingers = new Finger[5];
	static readonly List<Finger> _touches = new List<Finger>();
	static int _frame = -1;

	public static FingerGestures Instance
	{
		get { return _instance; }
	}

	public int MaxFingers
	{
		get { return _fingers.Length; }
	}

	public static Finger GetFinger(int index)
	{
		Refresh();
		return _fingers[index];
	}

	// The fingers that are down this frame.
	public static IList<Finger> Touches
	{
		get
		{
			Refresh();
			return _touches;
		}
	}

	// Brought up to date on the first read of each frame, so every reader in a frame sees the same state.
	static void Refresh()
	{
		if (_frame == Time.frameCount)
		{
			return;
		}
		_frame = Time.frameCount;
		_touches.Clear();
		Touch[] touches = Input.touches;
		for (int i = 0; i < _fingers.Length; i++)
		{
			Finger finger = _fingers[i] ?? (_fingers[i] = new Finger { Index = i });
			bool wasDown = finger.IsDown;
			bool present = false;
			Touch touch = default(Touch);
			foreach (Touch t in touches)
			{
				if (t.fingerId == i)
				{
					touch = t;
					present = true;
				}
			}
			bool down = present && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			bool began = down && (!wasDown || touch.phase == TouchPhase.Began);
			Vector2 position = present ? touch.position : finger.Position;
			finger.DeltaPosition = wasDown && !began ? position - finger.Position : Vector2.zero;
			if (down)
			{
				finger.Phase = began ? FingerPhase.Began : position != finger.Position ? FingerPhase.Moved : FingerPhase.Stationary;
				_touches.Add(finger);
			}
			else
			{
				finger.Phase = wasDown ? FingerPhase.Ended : FingerPhase.None;
			}
			finger.Position = position;
		}
	}
}
