/*
 * Scene singleton that holds the data control for the records of bunnies seated on furniture;
 * initDataControl gives it a BunnyInteractingDataManager.
 */
using BVModels;
using UnityEngine;

public class BunnyInteractingDataControl : BaseDataControl<BunnyStateList>
{
	private static BunnyInteractingDataControl _instance;

	public static BunnyInteractingDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				// Looked up in the scene on first use and then cached; while none exists, each
				// access searches again, logs and returns null.
				_instance = FindObjectOfType(typeof(BunnyInteractingDataControl)) as BunnyInteractingDataControl;
				if (_instance == null)
				{
					Debug.Log("No BunnyInteractingDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new BunnyInteractingDataManager();
	}
}
