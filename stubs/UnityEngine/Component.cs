// Stand-in of the Unity engine API: Component (owner, lookups, legacy shortcuts, messages).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;

		public override string name
		{
			// The name reads and writes the owning game object's name, as in Unity; only a
			// component with no game object falls back to a name of its own.
			get => go != null ? go.name : base.name;
			set
			{
				if (go != null)
					go.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get => go.tag;
			set => go.tag = value;
		}

		public bool active
		{
			get => go.active;
			set => go.active = value;
		}

		public bool CompareTag(string tag) => go.tag == tag;

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);

		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Camera camera => go.camera;
		public Animation animation => go.animation;
		public Rigidbody rigidbody => go.rigidbody;
		public ParticleSystem particleSystem => go.particleSystem;
		public Light light => go.light;

		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, parameter, options);
	}
}
