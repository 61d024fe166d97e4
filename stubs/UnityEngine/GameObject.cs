// Stand-in of the Unity engine API: GameObject (components, Unity 4 active model, Find, tags, layers, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool notifiedActive;     // the active state that Awake/OnEnable/OnDisable were last run for
		internal bool prefabRoot;
		internal bool dontDestroyOnLoad;

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag
		/// being set is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { go = this };
			this.components.Add(transform);
			EngineHost.objects.Add(this);
			EngineHost.Changed(this);
			foreach (Type t in components)
				AddComponent(t);
		}

		public bool activeSelf => activeFlag;

		public bool activeInHierarchy
		{
			get
			{
				if (!activeFlag)
					return false;
				Transform p = transform.parentRaw;
				return p == null ? !prefabRoot : p.go.activeInHierarchy;
			}
		}

		public bool active
		{
			get => activeInHierarchy;
			set => SetActive(value);
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value)
				return;
			activeFlag = value;
			EngineHost.Changed(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(state);
			EngineHost.Changed(this);
		}

		void SetFlagRecursively(bool state)
		{
			activeFlag = state;
			foreach (Transform child in transform.children)
				child.go.SetFlagRecursively(state);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			Component c = CreateComponent(componentType);
			if (c is MonoBehaviour mb)
				EngineHost.Changed(mb);
			return c;
		}

		internal Component CreateComponent(Type type)
		{
			if (type == typeof(Transform))
				return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
				EngineHost.behaviours.Add(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, c => { if (c is T t) list.Add(t); });
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(this, includeInactive, c => { if (type.IsInstanceOfType(c)) list.Add(c); });
			return list.ToArray();
		}

		static void Collect(GameObject go, bool includeInactive, Action<Component> add)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed)
					add(c);
			foreach (Transform child in go.transform.children)
				Collect(child.go, includeInactive, add);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Light light => GetComponent<Light>();

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			bool received = EngineHost.Send(go, methodName, parameter);
			foreach (Transform child in go.transform.children.ToArray())
				received |= Broadcast(child.go, methodName, parameter);
			return received;
		}

		// A name with '/' is a path below a game object of the first name.
		public static GameObject Find(string name)
		{
			// The leading '/' is trimmed, so the first name here can match a game object at any
			// depth, unlike Unity, where a leading '/' limits the search to root objects.
			string[] path = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[0])
					continue;
				if (path.Length == 1)
					return go;
				Transform t = go.transform.Find(path[1]);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array in this stub, unlike Unity, which throws when
			// the tag is not defined.
			return EngineHost.objects.FindAll(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}
}
