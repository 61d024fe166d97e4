using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the states registered by the SimpleState on the same object.
/// Each frame: with no current state, the best state whose enter query is true is entered. A
/// state leaves when its exit query turns true; one with neither query (entered by SetState, or
/// as the fallback when no other state can be entered) leaves once its delay has run out and
/// another state can be entered; one with only an enter query stays until SetState or
/// ForceExitCurrentState. The best state is the one whose enter query turned true most recently,
/// registration order breaking ties. A resting state (a bunny's Idle, whose queries never let it
/// go) gives way at once to the states listed for it when their enter query is true.
/// Callers name states with spaces ("Move To Point") or by older names ("Idle Anim"), so names
/// are matched ignoring spaces and case, with a few aliases.
/// </summary>
public class SimpleStateMachine : MonoBehaviour
{
	public class State
	{
		public string name;
		public float delayTime;
		public float delayTimer;
		internal string registeredName;
		internal SimpleStateCaller caller;
	}

	private static readonly Dictionary<string, string> _aliases = new Dictionary<string, string>()
	{
		{ "idleanim", "Idle" },
		{ "attentiontransition", "AttentionTranstion" },
		{ "foodattentiontransition", "AttentionTranstion" },
		{ "diginorder", "Idle" },
	};

	// Aliases that name no state of their own: the state entered shows its usual name.
	private static readonly List<string> _plainAliases = new List<string>() { "diginorder" };

	private static readonly Dictionary<string, string> _displayNames = new Dictionary<string, string>()
	{
		{ "Idle", "Idle Anim" },
		{ "AttentionTranstion", "Attention Transition" },
	};

	// An idle bunny with nothing under it, as one dropped in the sky, falls.
	private static readonly Dictionary<string, string[]> _givesWayTo = new Dictionary<string, string[]>()
	{
		{ "Idle", new string[] { "Fall" } },
	};

	// Seconds a state without queries keeps before it gives way to another.
	public float transientStateTime = 1.5f;

	public State currentState;

	private SimpleState _owner;
	private bool _started = false;
	private int _frame = 0;
	private Dictionary<string, bool> _lastQuery = new Dictionary<string, bool>();
	private Dictionary<string, int> _trueSince = new Dictionary<string, int>();

	public void Start()
	{
		if (_started)
		{
			return;
		}
		_owner = GetComponent<SimpleState>();
		if (_owner == null)
		{
			return;
		}
		_started = true;
		_owner.RegisterStates();
		_owner.Init();
	}

	public void Update()
	{
		if (_started == false)
		{
			Start();
			if (_started == false)
			{
				return;
			}
		}

		float dt = Time.deltaTime;
		_frame++;
		foreach (string name in _owner.stateOrder)
		{
			Query(name);
		}

		if (currentState == null)
		{
			Enter(Select(null), null);
		}
		else
		{
			currentState.delayTimer -= dt;
			if (currentState.caller.exitQuery != null)
			{
				if (currentState.caller.exitQuery())
				{
					ExitCurrent();
					Enter(Select(null), null);
				}
				else
				{
					string next = GivingWayTo(currentState.registeredName);
					if (next != null)
					{
						ExitCurrent();
						Enter(next, null);
					}
				}
			}
			else if (currentState.caller.enterQuery == null && currentState.delayTimer <= 0f)
			{
				string next = Select(currentState.registeredName);
				if (next != null)
				{
					ExitCurrent();
					Enter(next, null);
				}
			}
		}

		if (currentState != null && currentState.caller.execute != null)
		{
			currentState.caller.execute();
		}
		_owner.stateTime += dt;
		_owner.FSMUpdate();
	}

	public string GetCurrentState()
	{
		return currentState != null ? currentState.name : string.Empty;
	}

	public void SetState(string name)
	{
		Start();
		string registered = Resolve(name);
		if (registered == null)
		{
			Debug.LogWarning("SimpleStateMachine: no state named " + name + " on " + gameObject.name);
			return;
		}
		ExitCurrent();
		Enter(registered, _plainAliases.Contains(Normalize(name)) ? null : name);
	}

	public void ForceExitCurrentState()
	{
		ExitCurrent();
	}

	private string Resolve(string name)
	{
		if (_owner == null || name == null)
		{
			return null;
		}
		string key = Normalize(name);
		foreach (string registered in _owner.stateOrder)
		{
			if (Normalize(registered) == key)
			{
				return registered;
			}
		}
		string alias;
		if (_aliases.TryGetValue(key, out alias) && _owner.registeredStates.ContainsKey(alias))
		{
			return alias;
		}
		return null;
	}

	private bool Query(string name)
	{
		Simple_Delegate_Query query = _owner.registeredStates[name].enterQuery;
		bool value = query != null && query();
		bool last;
		if (value && (_lastQuery.TryGetValue(name, out last) == false || last == false))
		{
			_trueSince[name] = _frame;
		}
		_lastQuery[name] = value;
		return value;
	}

	private string GivingWayTo(string resting)
	{
		string[] names;
		if (_givesWayTo.TryGetValue(resting, out names))
		{
			foreach (string name in names)
			{
				bool value;
				if (_lastQuery.TryGetValue(name, out value) && value)
				{
					return name;
				}
			}
		}
		return null;
	}

	private string Select(string exclude)
	{
		string best = null;
		int bestSince = -1;
		string fallback = null;
		foreach (string name in _owner.stateOrder)
		{
			if (name == exclude)
			{
				continue;
			}
			if (_owner.registeredStates[name].enterQuery == null)
			{
				if (fallback == null)
				{
					fallback = name;
				}
				continue;
			}
			if (Query(name) && _trueSince[name] > bestSince)
			{
				best = name;
				bestSince = _trueSince[name];
			}
		}
		if (best == null && exclude == null)
		{
			return fallback;
		}
		return best;
	}

	private void Enter(string registered, string requestedName)
	{
		if (registered == null)
		{
			return;
		}
		SimpleStateCaller caller = _owner.registeredStates[registered];
		State state = new State();
		state.registeredName = registered;
		state.name = requestedName != null ? requestedName : DisplayName(registered);
		state.caller = caller;
		state.delayTime = caller.exitQuery == null && caller.enterQuery == null ? transientStateTime : 0f;
		state.delayTimer = state.delayTime;
		currentState = state;
		_owner.stateTime = 0f;
		if (caller.enter != null)
		{
			caller.enter();
		}
	}

	private void ExitCurrent()
	{
		State state = currentState;
		if (state == null)
		{
			return;
		}
		currentState = null;
		if (state.caller.exit != null)
		{
			state.caller.exit();
		}
	}

	private static string Normalize(string name)
	{
		return name.Replace(" ", string.Empty).ToLowerInvariant();
	}

	// "MoveToPoint" -> "Move To Point".
	private static string DisplayName(string registered)
	{
		string display;
		if (_displayNames.TryGetValue(registered, out display))
		{
			return display;
		}
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < registered.Length; i++)
		{
			if (i > 0 && char.IsUpper(registered[i]) && char.IsLower(registered[i - 1]))
			{
				sb.Append(' ');
			}
			sb.Append(registered[i]);
		}
		return sb.ToString();
	}
}
