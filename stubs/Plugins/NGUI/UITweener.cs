// Stand-in of the NGUI plug-in: UITweener, the base of the tweens.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool _started;
	float _delayLeft;
	float _factor;
	float _direction = 1f;

	public void Update()
	{
		// Scaled game time only here; NGUI tweens by default ignore the time scale and keep
		// running when it is zero.
		float delta = Time.deltaTime;
		if (!_started)
		{
			_started = true;
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			return;
		}

		_factor += (duration > 0f ? 1f / duration : 1000f) * _direction * delta;
		if (style == Style.Loop && (_factor > 1f || _factor < 0f))
		{
			_factor -= (float)System.Math.Floor(_factor);
		}
		else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
		{
			_factor = _factor > 1f ? 2f - _factor : -_factor;
			_direction = -_direction;
		}

		if (style == Style.Once && (_factor >= 1f || _factor <= 0f))
		{
			_factor = _factor >= 1f ? 1f : 0f;
			Sample(_factor);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				// NGUI passes the tween itself as the message argument; this stub sends none.
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Sample(_factor);
	}

	void Sample(float factor)
	{
		float halfPi = (float)System.Math.PI * 0.5f;
		switch (method)
		{
			case Method.EaseIn: factor = 1f - (float)System.Math.Cos(factor * halfPi); break;
			case Method.EaseOut: factor = (float)System.Math.Sin(factor * halfPi); break;
			case Method.EaseInOut: factor = (1f - (float)System.Math.Cos(factor * 2f * halfPi)) * 0.5f; break;
		}
		OnUpdate(factor);
	}

	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// Back to the start of the current direction's run, with the delay to wait again.
	public void Reset()
	{
		_started = false;
		_factor = _direction < 0f ? 1f : 0f;
		Sample(_factor);
	}
}
