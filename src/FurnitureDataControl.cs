/*
 * Scene singleton whose data manager is a fresh FurnitureDataManager, made when initDataControl
 * runs.
 */
using BVModels;
using UnityEngine;

public class FurnitureDataControl : BaseDataControl<FurnitureStateList>
{
	private static FurnitureDataControl _instance;

	public static FurnitureDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				// The scene is searched on every access while the cache is null, so a missing
				// control logs each time.
				_instance = FindObjectOfType(typeof(FurnitureDataControl)) as FurnitureDataControl;
				if (_instance == null)
				{
					Debug.Log("No FurnitureDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new FurnitureDataManager();
	}
}
