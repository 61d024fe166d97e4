// Stand-in of the Unity engine: Instantiate (copies a game object tree, its components and their serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject clone;
			_suspend++;
			try
			{
				clone = CopyTree(source, null, map, pairs);
				foreach ((Component from, Component to) in pairs)
					CopyFields(from, to, map);
				clone.name = source.name + "(Clone)";
				clone.transform.localPosition = position ?? source.transform.position;
				clone.transform.localRotation = rotation ?? source.transform.rotation;
			}
			finally
			{
				_suspend--;
			}
			Changed(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { activeFlag = src.activeFlag, tag = src.tag, layer = src.layer };
			Transform from = src.transform, to = go.transform;
			map[src] = go;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			if (parent != null)
			{
				to.parentRaw = parent;
				parent.children.Add(to);
			}
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component copy = go.CreateComponent(c.GetType());
					map[c] = copy;
					pairs.Add((c, copy));
				}
			foreach (Transform child in from.children)
				CopyTree(child.go, to, map, pairs);
			return go;
		}

		// Engine components keep all their state; scripts keep what Unity serializes.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Behaviour b)
				((Behaviour)to).enabledFlag = b.enabledFlag;
			for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
					if (engine || Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				return false;
			if (f.IsPublic)
				return !f.IsDefined(typeof(NonSerializedAttribute), false);
			// Every auto-property backing field counts here, though Unity needs [field:
			// SerializeField] on it; public readonly fields count too, though Unity never
			// serializes readonly fields.
			if (f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal))
				return true;
			foreach (CustomAttributeData a in f.CustomAttributes)
				if (a.AttributeType.Name == "SerializeField")
					return true;
			return false;
		}

		// References into the copied tree are re-pointed; other engine objects are shared; arrays, lists,
		// [Serializable] classes and the engine's own helper classes are copied.
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
				return value;
			// A [Serializable] object reached twice in one copy is cloned once and stays shared,
			// and a null one stays null; Unity's serializer makes separate copies of a shared
			// plain class and fills a null one with a new instance.
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			if (value is Object)
				return value;
			Type type = value.GetType();
			if (value is Array array && type.GetArrayRank() == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			bool engine = type.Assembly == typeof(Object).Assembly;
			if (!engine && !type.IsDefined(typeof(SerializableAttribute), false))
				return value;
			object obj = !engine && type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			map[value] = obj;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (engine || Serialized(f))
						f.SetValue(obj, CopyValue(f.GetValue(value), map));
			return obj;
		}
	}
}
