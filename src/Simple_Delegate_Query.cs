/// <summary>
/// Enter or exit test of a state; true allows the move.
/// </summary>
public delegate bool Simple_Delegate_Query();
