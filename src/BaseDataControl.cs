using UnityEngine;

/// <summary>
/// Scene component owning the data manager of one part of the saved state. Each subclass finds
/// its own instance and builds its manager in initDataControl.
/// </summary>
public class BaseDataControl<T> : MonoBehaviour where T : new()
{
	public BaseDataManager<T> dataManager;
	public int lastStateId = -1;

	public BaseDataControl()
	{
	}

	public virtual void initDataControl()
	{
	}

	/// <summary>
	/// Copies the live objects' values into the records. Subclasses parse their children first, so
	/// they are not parsed again here.
	/// </summary>
	public virtual void saveData(bool skipParseChildren = false)
	{
		if (dataManager != null)
		{
			dataManager.getData(true);
		}
	}

	/// <summary>
	/// Writes the whole saved state to disk now (the global state collects every control).
	/// </summary>
	public void autoSave(object caller)
	{
		MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
	}
}
