/*
 * Scene component for the bug records; instance looks it up with FindObjectOfType until found, and
 * initDataControl creates its BugDataManager.
 */
using BVModels;
using UnityEngine;

public class BugDataControl : BaseDataControl<BugStateList>
{
	private static BugDataControl _instance;

	public static BugDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BugDataControl)) as BugDataControl;
				if (_instance == null)
				{
					Debug.Log("No BugDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new BugDataManager();
	}
}
