/*
 * Hands out increasing integer IDs from several independent counters. The general, zone-grid,
 * singleton and plant-patch counters live in a GuidControl state object that initState can load
 * and getState can read back. The pop-up counter is a plain field kept outside that object.
 * requestGUID increments the chosen counter and returns its new value.
 */
using BVModels;

public class GUIDControl
{
	private GuidControl _guidControl;

	public bool initted;

	private int _popUpGuid;

	public int lastAssignedGUID
	{
		get
		{
			return _guidControl.lastAssignedGUID;
		}
	}

	public int lastAssignedPlantPatchGridGUID
	{
		get
		{
			return _guidControl.lastAssignedPlantPatchGridGUID;
		}
	}

	public int lastAssignedZoneGridGUID
	{
		get
		{
			return _guidControl.lastAssignedZoneGridGUID;
		}
	}

	public int lastAssignedSingletonGUID
	{
		get
		{
			return _guidControl.lastAssignedSingletonGUID;
		}
	}

	public int lastAssignedPopUpGUID
	{
		get
		{
			return _popUpGuid;
		}
		set
		{
			_popUpGuid = value;
		}
	}

	public void initState(GuidControl guidControl)
	{
		// A null argument is ignored, and the current state stays in place.
		if (guidControl != null)
		{
			_guidControl = guidControl;
		}
	}

	public GuidControl getState()
	{
		return _guidControl;
	}

	/// <summary>
	/// Unknown type strings fall through to the normal counter. The first call resets all counters,
	/// unless state was loaded through initState beforehand.
	/// </summary>
	public int requestGUID(string type = "normal")
	{
		if (!initted)
		{
			initted = true;
			if (_guidControl == null)
			{
				resetGUIDs();
			}
		}
		if (type == "zoneGrid")
		{
			_guidControl.lastAssignedZoneGridGUID++;
			return _guidControl.lastAssignedZoneGridGUID;
		}
		if (type == "singleton")
		{
			_guidControl.lastAssignedSingletonGUID++;
			return _guidControl.lastAssignedSingletonGUID;
		}
		if (type == "plantPatch")
		{
			_guidControl.lastAssignedPlantPatchGridGUID++;
			return _guidControl.lastAssignedPlantPatchGridGUID;
		}
		if (type == "popUp")
		{
			// This counter is not part of GuidControl, so getState does not carry it and
			// resetGUIDs does not reset it.
			_popUpGuid++;
			return _popUpGuid;
		}
		_guidControl.lastAssignedGUID++;
		return lastAssignedGUID;
	}

	public void resetGUIDs()
	{
		// Replaces any loaded state with a fresh GuidControl built from fixed starting values. The
		// pop-up counter is left untouched.
		_guidControl = new GuidControl(17000, 16000, 16500, 0);
	}
}
