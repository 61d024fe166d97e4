// Stand-in of the HOTween plug-in: TweenParms, the chained settings of a tween.
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal TweenCallback onComplete;

		/// <summary>
		/// Only float and Vector3 values tween in this stub; HOTween also tweens Color values.
		/// </summary>
		public TweenParms Prop(string propName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms OnComplete(TweenCallback function)
		{
			onComplete = function;
			return this;
		}
	}
}
