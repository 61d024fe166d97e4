/*
 * Scene singleton for the unhatched-egg records; initDataControl gives it an EggDataManager.
 */
using BVModels;
using UnityEngine;

public class EggDataControl : BaseDataControl<EggStateList>
{
	private static EggDataControl _instance;

	public static EggDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				// Cached after the first lookup; while none exists, each access searches again,
				// logs and returns null.
				_instance = FindObjectOfType(typeof(EggDataControl)) as EggDataControl;
				if (_instance == null)
				{
					Debug.Log("No EggDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new EggDataManager();
	}
}
