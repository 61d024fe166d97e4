/// <summary>
/// Callback that receives a single double, infractionAmount, and returns nothing.
/// </summary>
public delegate void delegateTimeKeeperCheck(double infractionAmount);
