// Stand-in of the HOTween plug-in: HOTween.To, HOTween.Kill and the frame driver that advances the tweens.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public delegate void TweenCallback();

	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad }

	public static class HOTween
	{
		static readonly List<Tweener> _tweens = new List<Tweener>();
		static HOTweenDriver _driver;

		// Starts at once from the property's current value; the tween advances with Time.deltaTime each frame.
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			_tweens.Add(tweener);
			if (_driver == null)
			{
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				_driver = go.AddComponent<HOTweenDriver>();
			}
			return tweener;
		}

		// Stops the tweens of a target where they stand, without their callbacks; returns how many.
		public static int Kill(object target)
		{
			return _tweens.RemoveAll(tweener => tweener.target == target);
		}

		internal static void Step(float delta)
		{
			foreach (Tweener tweener in _tweens.ToArray())
			{
				if (tweener.Advance(delta))
				{
					_tweens.Remove(tweener);
					tweener.Complete();
				}
			}
		}
	}

	public class HOTweenDriver : MonoBehaviour
	{
		public void Update()
		{
			HOTween.Step(Time.deltaTime);
		}
	}
}
