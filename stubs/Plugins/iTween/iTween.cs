// Stand-in of the iTween plug-in: MoveTo, RotateTo, ScaleTo with Hash arguments (time, delay, easetype, islocal, oncomplete).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Rotate, Scale }

	Kind _kind;
	Hashtable _args;
	float _time = 1f;
	float _delay;
	float _elapsed;
	bool _running;
	bool _stopped;
	bool _isLocal;
	string _easeType = "easeoutexpo";
	Vector3 _from;
	Vector3 _to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// An odd trailing argument is dropped here, where iTween logs an error and returns null
		// for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	// A new tween replaces one of the same kind already on the object.
	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		foreach (iTween other in target.GetComponents<iTween>())
		{
			if (other._kind == kind)
			{
				other._stopped = true;
				Destroy(other);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._args = args;
		tween._time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween._delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween._isLocal = args.Contains("islocal") && Convert.ToBoolean(args["islocal"]);
		if (args.Contains("easetype"))
		{
			tween._easeType = args["easetype"].ToString().ToLowerInvariant();
		}
	}

	public void Update()
	{
		if (_stopped)
		{
			return;
		}
		float delta = Time.deltaTime;
		if (!_running)
		{
			_delay -= delta;
			if (_delay > 0f)
			{
				return;
			}
			_running = true;
			_from = Current();
			_to = Target(_from);
			delta = 0f;
		}
		_elapsed = Math.Min(_elapsed + delta, _time);
		float t = _time > 0f ? _elapsed / _time : 1f;
		Apply(_kind == Kind.Rotate ? Clerp(_from, _to, Ease(t)) : _from + (_to - _from) * Ease(t));
		if (_elapsed >= _time)
		{
			_stopped = true;
			Destroy(this);
			// Only oncomplete and oncompletetarget are read in this stub: iTween's
			// oncompleteparams is not passed, and its onstart, onupdate and looptype arguments are
			// never looked at.
			if (_args.Contains("oncomplete"))
			{
				GameObject receiver = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
				receiver.SendMessage((string)_args["oncomplete"], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	Vector3 Current()
	{
		switch (_kind)
		{
			case Kind.Move: return _isLocal ? transform.localPosition : transform.position;
			case Kind.Rotate: return _isLocal ? transform.localEulerAngles : transform.eulerAngles;
			default: return transform.localScale;
		}
	}

	void Apply(Vector3 value)
	{
		switch (_kind)
		{
			case Kind.Move:
				if (_isLocal) transform.localPosition = value; else transform.position = value;
				break;
			case Kind.Rotate:
				if (_isLocal) transform.localEulerAngles = value; else transform.eulerAngles = value;
				break;
			default:
				transform.localScale = value;
				break;
		}
	}

	// The full target comes from "position"/"rotation"/"scale"; otherwise only the axes given in "x", "y", "z" change.
	Vector3 Target(Vector3 current)
	{
		string whole = _kind == Kind.Move ? "position" : _kind == Kind.Rotate ? "rotation" : "scale";
		if (_args.Contains(whole))
		{
			object value = _args[whole];
			if (value is Transform)
			{
				return Current((Transform)value);
			}
			return (Vector3)value;
		}
		Vector3 target = current;
		if (_args.Contains("x")) target.x = Convert.ToSingle(_args["x"]);
		if (_args.Contains("y")) target.y = Convert.ToSingle(_args["y"]);
		if (_args.Contains("z")) target.z = Convert.ToSingle(_args["z"]);
		return target;
	}

	Vector3 Current(Transform other)
	{
		switch (_kind)
		{
			case Kind.Move: return _isLocal ? other.localPosition : other.position;
			case Kind.Rotate: return _isLocal ? other.localEulerAngles : other.eulerAngles;
			default: return other.localScale;
		}
	}

	// Euler angles take the shorter way round.
	static Vector3 Clerp(Vector3 from, Vector3 to, float t)
	{
		return new Vector3(ClerpAngle(from.x, to.x, t), ClerpAngle(from.y, to.y, t), ClerpAngle(from.z, to.z, t));
	}

	static float ClerpAngle(float from, float to, float t)
	{
		float diff = ((to - from) % 360f + 540f) % 360f - 180f;
		return from + diff * t;
	}

	float Ease(float t)
	{
		switch (_easeType)
		{
			case "linear": return t;
			case "easeinquad": return t * t;
			case "easeoutquad": return -t * (t - 2f);
			case "easeinoutquad": return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			// Only linear and the quad curves are known here; iTween's other ease names (the
			// expo-in, sine, elastic and bounce ones and the rest) all fall to ease-out expo in
			// this stub.
			default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
		}
	}
}
