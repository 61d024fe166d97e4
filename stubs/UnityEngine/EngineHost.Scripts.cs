// Stand-in of the Unity engine: script messages by reflection, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at, rate;
		}

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<Type, Func<object, bool>> _isDone = new Dictionary<Type, Func<object, bool>>();

		// Script methods of that name, most derived declaration first, any visibility; engine classes have none.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
			return _methods[(type, name)] = list.ToArray();
		}

		static bool Accepts(MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
				return true;
			Type pt = ps[0].ParameterType;
			return arg == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(arg);
		}

		// Calls the message on one behaviour; exceptions are logged as Unity does. False if it has no such method.
		internal static bool Call(MonoBehaviour mb, string message, object arg = null)
		{
			MethodInfo method = Array.Find(Methods(mb.GetType(), message), m => Accepts(m, arg));
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// Update and LateUpdate included, whereas Unity refuses Update as a coroutine.
				if (result is IEnumerator routine && mb)
					StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static bool Send(GameObject go, string message, object arg)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Call(mb, message, arg);
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine waiter)
		{
			var co = new Coroutine { owner = owner, routine = routine, waiter = waiter };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				co.waitFor = null;
				co.endOfFrame = false;
				co.resumeAt = 0f;
				co.readyFrame = Time.frameCount + 1;
				bool more;
				try
				{
					more = !co.owner.destroyed && co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					more = false;
				}
				if (!more)
				{
					co.done = true;
					coroutines.Remove(co);
					Coroutine waiter = co.waiter;
					if (waiter != null && !waiter.done && waiter.waitFor == co)
						Advance(waiter);
					return;
				}
				switch (co.routine.Current)
				{
					case WaitForSeconds w:
						co.resumeAt = Time.time + w.seconds;
						return;
					case WaitForEndOfFrame _:
						co.endOfFrame = true;
						return;
					case Coroutine inner:
						if (inner.done)
							continue;
						inner.waiter = co;
						co.waitFor = inner;
						return;
					case IEnumerator nested:
						Coroutine child = StartCoroutine(co.owner, nested, co);
						if (child.done)
							continue;
						co.waitFor = child;
						return;
					// Any yielded object with a public bool isDone property or field is waited on
					// here until it reads true; Unity does not do this for arbitrary objects and
					// resumes such a yield on the next frame.
					case object o when IsDoneGetter(o.GetType()) != null:
						co.waitFor = o;
						return;
					default:
						return;
				}
			}
		}

		static Func<object, bool> IsDoneGetter(Type type)
		{
			if (_isDone.TryGetValue(type, out Func<object, bool> getter))
				return getter;
			PropertyInfo p = type.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
			FieldInfo f = type.GetField("isDone", BindingFlags.Public | BindingFlags.Instance);
			if (p != null && p.PropertyType == typeof(bool))
				getter = o => (bool)p.GetValue(o);
			else if (f != null && f.FieldType == typeof(bool))
				getter = o => (bool)f.GetValue(o);
			return _isDone[type] = getter;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.endOfFrame != endOfFrame || co.waitFor is Coroutine)
					continue;
				bool ready = endOfFrame || (co.waitFor != null
					? IsDoneGetter(co.waitFor.GetType())(co.waitFor)
					: Time.frameCount >= co.readyFrame && Time.time >= co.resumeAt);
				if (ready)
					Advance(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i))
					continue;
				if (i.rate > 0f)
					i.at += i.rate;
				else
					invokes.Remove(i);
				if (i.owner.destroyed)
					invokes.Remove(i);
				else if (!Call(i.owner, i.method))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}
	}
}
