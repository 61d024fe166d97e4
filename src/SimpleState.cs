using System.Collections.Generic;

/// <summary>
/// Base of the game's state classes: registers named states with their queries and callbacks;
/// the SimpleStateMachine on the same object runs them.
/// </summary>
public class SimpleState : DragObject
{
	protected string editorName;
	protected float currentStateTime;

	private SimpleStateCallerDictionary _states = new SimpleStateCallerDictionary();
	private List<string> _stateOrder = new List<string>();

	public virtual void RegisterStates()
	{
	}

	protected void RegisterState(string name, Simple_Delegate_Query enterQuery, Simple_Delegate_Query exitQuery, Simple_Delegate_Execute execute, Simple_Delegate_Enter enter, Simple_Delegate_Exit exit)
	{
		SimpleStateCaller caller = new SimpleStateCaller();
		caller.enterQuery = enterQuery;
		caller.exitQuery = exitQuery;
		caller.execute = execute;
		caller.enter = enter;
		caller.exit = exit;
		if (_states.ContainsKey(name) == false)
		{
			_stateOrder.Add(name);
		}
		_states[name] = caller;
	}

	public virtual void FSMUpdate()
	{
	}

	internal SimpleStateCallerDictionary registeredStates
	{
		get { return _states; }
	}

	// Names in the order they were registered; the machine tries states in this order.
	internal List<string> stateOrder
	{
		get { return _stateOrder; }
	}

	internal float stateTime
	{
		get { return currentStateTime; }
		set { currentStateTime = value; }
	}
}
