// Stand-in of the Unity engine API: Object (null semantics for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name
		{
			get => _name;
			set => _name = value;
		}

		static bool IsNull(Object o) => (object)o == null || o.destroyed;

		public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !IsNull(exists);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal Object CloneShallow()
		{
			var copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original) => EngineHost.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineHost.Instantiate(original, position, rotation);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => EngineHost.QueueDestroy(obj, t);
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
		/// <summary>
		/// The flag is ignored in this stub, unlike Unity, which refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineHost.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			// Any game object is marked here, even one with a parent, unlike Unity, which applies
			// DontDestroyOnLoad only to root game objects.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Only objects of active game objects in the loaded scenes, as Unity does.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}
}
