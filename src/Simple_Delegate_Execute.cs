/// <summary>
/// Callback that SimpleStateMachine runs each frame for the current state.
/// </summary>
public delegate void Simple_Delegate_Execute();
