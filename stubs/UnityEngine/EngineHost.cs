// Stand-in of the Unity engine: the host side (not Unity's) - scenes, prefabs, frame stepping, object registry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Folder that Resources.Load reads text files from.</summary>
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly List<string> _sceneOrder = new List<string>();
		static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>();
		static readonly List<(string name, bool additive, AsyncOperation op)> _loads = new List<(string, bool, AsyncOperation)>();
		static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		// Lifecycle calls run at once only inside Step and outside a scene build or a copy; otherwise at the next Step.
		static bool _inStep;
		static int _suspend;
		static int _building;
		static bool _dirty;
		static float _fixedTime;

		internal static bool live => _inStep && _suspend == 0;
		internal static bool isLoadingLevel => _loads.Count > 0 || _building > 0;

		/// <summary>build() creates the scene's objects; Awake/OnEnable run after it returns.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!_scenes.ContainsKey(name))
				_sceneOrder.Add(name);
			_scenes[name] = build;
		}

		/// <summary>A template kept out of every scene: never active, no lifecycle calls; Instantiate copies it.</summary>
		public static void RegisterPrefab(string name, Object prefab)
		{
			_prefabs[name] = prefab;
			GameObject go = prefab as GameObject ?? (prefab as Component)?.gameObject;
			if (go == null)
				return;
			go.transform.SetParent(null, false);
			go.prefabRoot = true;
			Changed(go);
		}

		internal static Object FindPrefab(string name)
		{
			if (_prefabs.TryGetValue(name, out Object prefab))
				return prefab;
			foreach (KeyValuePair<string, Object> p in _prefabs)
				if (Path.GetFileName(p.Key) == Path.GetFileName(name))
					return p.Value;
			return null;
		}

		/// <summary>One frame: time, input, level loads, Start, FixedUpdate, Update, coroutines and Invoke,
		/// LateUpdate, end-of-frame coroutines, destroys.</summary>
		public static void Step(float deltaTime)
		{
			_inStep = true;
			try
			{
				Time.frameCount++;
				// Time is simulated here: deltaTime is the given step times timeScale, with no
				// Time.maximumDeltaTime cap as in Unity, and realtimeSinceStartup grows by the
				// unscaled step, not by wall-clock time.
				Time.deltaTime = deltaTime * Time.timeScale;
				Time.time += Time.deltaTime;
				Time.realtimeSinceStartup += deltaTime;
				Input.NextFrame();
				RunLoads();
				Flush();
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.destroyed && mb.enabledNotified && !mb.started)
					{
						mb.started = true;
						Call(mb, "Start");
					}
				RunFixedUpdates();
				RunMessage("Update");
				RunCoroutines(false);
				RunInvokes();
				RunMessage("LateUpdate");
				RunCoroutines(true);
				RunDestroys();
			}
			finally
			{
				_inStep = false;
			}
		}

		static void RunMessage(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.enabledNotified && mb.started)
					Call(mb, message);
		}

		static void RunFixedUpdates()
		{
			float frameDelta = Time.deltaTime;
			// Owed fixed time is capped at a fixed 0.34 seconds, not at Time.maximumDeltaTime.
			// During FixedUpdate only deltaTime becomes fixedDeltaTime, and Time.time keeps the
			// frame's value, where Unity returns fixedTime. For example, a 0.1 s frame with a 0.02
			// s fixed step runs five FixedUpdates.
			_fixedTime = Math.Min(_fixedTime + frameDelta, 0.34f);
			Time.deltaTime = Time.fixedDeltaTime;
			while (Time.fixedDeltaTime > 0f && _fixedTime >= Time.fixedDeltaTime)
			{
				_fixedTime -= Time.fixedDeltaTime;
				RunMessage("FixedUpdate");
			}
			Time.deltaTime = frameDelta;
		}

		/// <summary>Sends OnApplicationPause(paused) to every behaviour of an active object.</summary>
		public static void ApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);

		/// <summary>Sends OnApplicationQuit to every behaviour of an active object.</summary>
		public static void ApplicationQuit() => SendToAll("OnApplicationQuit", null);

		static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.go.activeInHierarchy)
					Call(mb, message, arg);
		}

		/// <summary>Destroys every object (with OnDisable/OnDestroy), forgets scenes, prefabs, time and injected input.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentRaw == null)
					DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			_destroys.Clear();
			_loads.Clear();
			_scenes.Clear();
			_sceneOrder.Clear();
			_prefabs.Clear();
			_suspend = _building = 0;
			_dirty = false;
			_fixedTime = 0f;
			Time.Reset();
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
			ResetIO();
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			_loads.Add((name, additive, op));
			return op;
		}

		static void RunLoads()
		{
			while (_loads.Count > 0)
			{
				(string name, bool additive, AsyncOperation op) = _loads[0];
				_loads.RemoveAt(0);
				if (!_scenes.TryGetValue(name, out Action build))
					Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene.");
				else
				{
					if (!additive)
						foreach (GameObject go in objects.ToArray())
							if (!go.destroyed && go.transform.parentRaw == null && !go.prefabRoot && !KeptOnLoad(go))
								DestroyNow(go);
					_building++;
					_suspend++;
					try
					{
						build();
					}
					catch (Exception e)
					{
						Debug.LogError("Building level '" + name + "' failed: " + e);
					}
					finally
					{
						_suspend--;
						_building--;
					}
					if (!additive)
					{
						// The level index is the scene's position in first-registration order,
						// standing in for Unity's build index.
						Application.loadedLevel = _sceneOrder.IndexOf(name);
						Application.loadedLevelName = name;
					}
					_dirty = true;
					Flush();
				}
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static bool KeptOnLoad(GameObject go)
		{
			// A root is kept whole when it or any descendant is marked, whereas Unity honours
			// DontDestroyOnLoad only on root objects.
			if (go.dontDestroyOnLoad)
				return true;
			foreach (Transform child in go.transform.children)
				if (KeptOnLoad(child.go))
					return true;
			return false;
		}

		// Called on every change of active state, parent, enabled flag or components.
		internal static void Changed(GameObject go)
		{
			if (live)
				Refresh(go);
			else
				_dirty = true;
		}

		internal static void Changed(MonoBehaviour mb)
		{
			if (live)
				mb.Sync();
			else
				_dirty = true;
		}

		static void Flush()
		{
			if (!_dirty)
				return;
			_dirty = false;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentRaw == null)
					Refresh(go);
		}

		static void Refresh(GameObject go)
		{
			if (go.destroyed)
				return;
			bool now = go.activeInHierarchy;
			if (now != go.notifiedActive)
			{
				go.notifiedActive = now;
				if (!now)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb)
							StopCoroutines(mb);
			}
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
					mb.Sync();
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.go);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj)
				_destroys.Add((obj, Time.time + t));
		}

		static void RunDestroys()
		{
			var due = _destroys.FindAll(d => d.time <= Time.time);
			_destroys.RemoveAll(d => d.time <= Time.time);
			foreach ((Object obj, float time) d in due)
				DestroyNow(d.obj);
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (obj is GameObject go)
			{
				go.transform.parentRaw?.children.RemoveAll(c => ReferenceEquals(c, go.transform));
				go.transform.parentRaw = null;
				Kill(go);
			}
			else if (obj is Component c)
			{
				KillComponent(c);
				c.go?.components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else
				obj.destroyed = true;
		}

		// As in Unity, the whole hierarchy stays alive while its OnDisable/OnDestroy run, parents first.
		static void Kill(GameObject go)
		{
			var hierarchy = new List<GameObject>();
			Collect(go, hierarchy);
			foreach (GameObject g in hierarchy)
				foreach (Component c in g.components.ToArray())
					KillComponent(c, false);
			foreach (GameObject g in hierarchy)
			{
				foreach (Component c in g.components)
					c.destroyed = true;
				g.destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> hierarchy)
		{
			hierarchy.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				Collect(child.go, hierarchy);
		}

		static void KillComponent(Component c, bool mark = true)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour mb)
			{
				if (mb.enabledNotified)
				{
					mb.enabledNotified = false;
					Call(mb, "OnDisable");
				}
				StopCoroutines(mb);
				CancelInvokes(mb, null);
				if (mb.awoken)
					Call(mb, "OnDestroy");
			}
			c.destroyed = c.destroyed || mark;
		}
	}
}
