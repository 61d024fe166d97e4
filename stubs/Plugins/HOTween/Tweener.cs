// Stand-in of the HOTween plug-in: Tweener, one running tween of float or Vector3 properties.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		readonly object _target;
		internal object target { get { return _target; } }
		readonly float _duration;
		readonly TweenParms _parms;
		readonly List<PropertyInfo> _properties = new List<PropertyInfo>();
		readonly List<object> _starts = new List<object>();
		float _elapsed;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			_target = target;
			_duration = duration;
			_parms = parms;
			foreach (KeyValuePair<string, object> prop in parms.props)
			{
				// This stub looks up only public properties; HOTween also tweens public fields.
				PropertyInfo info = target.GetType().GetProperty(prop.Key, BindingFlags.Public | BindingFlags.Instance);
				_properties.Add(info);
				_starts.Add(info.GetValue(target, null));
			}
		}

		// Sets the properties for the new time; true when the tween has ended (or its target was destroyed).
		internal bool Advance(float delta)
		{
			UnityEngine.Object unityTarget = _target as UnityEngine.Object;
			if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
			{
				_parms.onComplete = null;
				return true;
			}
			_elapsed = Math.Min(_elapsed + delta, _duration);
			float t = Ease(_parms.easeType, _duration > 0f ? _elapsed / _duration : 1f);
			for (int i = 0; i < _properties.Count; i++)
			{
				object start = _starts[i];
				object end = _parms.props[i].Value;
				object value = start is Vector3
					? (object)((Vector3)start + ((Vector3)end - (Vector3)start) * t)
					: Convert.ToSingle(start) + (Convert.ToSingle(end) - Convert.ToSingle(start)) * t;
				_properties[i].SetValue(_target, value, null);
			}
			return _elapsed >= _duration;
		}

		internal void Complete()
		{
			if (_parms.onComplete != null)
			{
				_parms.onComplete();
			}
		}

		static float Ease(EaseType type, float t)
		{
			double halfPi = Math.PI * 0.5;
			switch (type)
			{
				case EaseType.EaseInSine: return (float)(1.0 - Math.Cos(t * halfPi));
				case EaseType.EaseOutSine: return (float)Math.Sin(t * halfPi);
				case EaseType.EaseInOutSine: return (float)(1.0 - Math.Cos(t * Math.PI)) * 0.5f;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return -t * (t - 2f);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
				default: return t;
			}
		}
	}
}
