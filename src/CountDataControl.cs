/*
 * Scene singleton for the counter records; initDataControl gives it a CountDataManager, which
 * rebuilds them from CountData when saving.
 */
using BVModels;
using UnityEngine;

public class CountDataControl : BaseDataControl<CountStateList>
{
	private static CountDataControl _instance;

	public static CountDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				// Cached after the first lookup; while none exists, each access logs and returns
				// null.
				_instance = FindObjectOfType(typeof(CountDataControl)) as CountDataControl;
				if (_instance == null)
				{
					Debug.Log("No CountDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new CountDataManager();
	}
}
