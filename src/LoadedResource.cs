using UnityEngine;

/// <summary>
/// Marks an instance made by PrefabManager; destroying it releases its reference in the group.
/// </summary>
public class LoadedResource : MonoBehaviour
{
	public PrefabGroup prefabGroup;
	public string prefabID;
	public bool triggersFreeResourceAtZeroRefCount = true;

	void OnDestroy()
	{
		if (prefabGroup != null && !DataStateControl.applicationClosing)
		{
			prefabGroup.DestroyLoadedResource(prefabID, triggersFreeResourceAtZeroRefCount);
		}
	}
}
