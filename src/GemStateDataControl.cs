/*
 * Scene singleton whose data manager is a GemStateDataManager built around the gem spawner's
 * group.
 */
using BVModels;
using UnityEngine;

public class GemStateDataControl : BaseDataControl<GemStateList>
{
	private static GemStateDataControl _instance;

	public static GemStateDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GemStateDataControl)) as GemStateDataControl;
				if (_instance == null)
				{
					Debug.Log("No GemStateDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		// The gemGroup is read when initDataControl runs, so the GemSpawner's group must exist by
		// then.
		dataManager = new GemStateDataManager(MonoSingleton<GemSpawner>.instance.gemGroup);
	}
}
