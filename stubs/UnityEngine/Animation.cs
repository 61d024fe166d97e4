// Stand-in of the Unity engine API: legacy Animation, AnimationState, AnimationClip, AnimationEvent, QueueMode.
// Clips are not sampled and time does not run: a state plays from Play/CrossFade until Stop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationEvent
	{
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public float time;
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public AnimationEvent[] events => _events.ToArray();
		public void AddEvent(AnimationEvent evt) => _events.Add(evt);
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public int layer { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public float length => clip != null ? clip.length : 0f;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name] => _states.Find(s => s.name == name);
		public bool isPlaying => _states.Exists(s => s.enabled);
		public int GetClipCount() => _states.Count;
		public IEnumerator GetEnumerator() => _states.ToArray().GetEnumerator();

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState { name = newName, clip = clip });
		}

		public bool IsPlaying(string name) => this[name]?.enabled ?? false;

		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in _states)
				if (s != state && s.layer == state.layer)
				{
					s.enabled = false;
					s.time = 0f;
				}
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		/// <summary>
		/// fadeLength is ignored: the state switches to full weight at once, where Unity blends
		/// weights over the fade.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			AnimationState state = this[animation];
			// Unity queues a new copy of the state to start after the others; here the original is
			// returned and, with CompleteOthers, starts only if nothing is playing.
			if (state != null && (queue == QueueMode.PlayNow || !isPlaying))
				Play(animation);
			return state;
		}

		public void Stop()
		{
			foreach (AnimationState s in _states)
				Stop(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in _states)
				s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.time = 0f;
		}
	}
}
