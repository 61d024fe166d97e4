/*
 * Scene component for the bunny records; instance finds and caches it, and initDataControl gives
 * it a BunnyDataManager that rebuilds records from live bunnies.
 */
using BVModels;
using UnityEngine;

public class BunnyDataControl : BaseDataControl<BunnyStateList>
{
	private static BunnyDataControl _instance;

	public static BunnyDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BunnyDataControl)) as BunnyDataControl;
				if (_instance == null)
				{
					Debug.Log("No BunnyDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new BunnyDataManager();
	}
}
