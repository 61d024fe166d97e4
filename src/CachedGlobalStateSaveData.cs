// Holds the last global state that the client received from the server
// And that the client submitted to the server for save on last submit
// Used for determining if we need to submit again

public class CachedGlobalStateSaveData
{
	public BVModels.GlobalState globalState;
	public int stateId;
	public double lastStateTs;
	
	/// <summary>
	/// stateId and lastStateTs default to 0 when only the state is known.
	/// </summary>
	public CachedGlobalStateSaveData(BVModels.GlobalState _globalState, int _stateId=0, double _lastTs=0)
	{
		globalState = _globalState;
		stateId = _stateId;
		lastStateTs = _lastTs;
	}
}
