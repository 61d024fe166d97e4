/*
 * Scene component holding the bug collection records; instance finds and caches it on first use,
 * and initDataControl gives it a BugCollectionDataManager.
 */
using BVModels;
using UnityEngine;

public class BugCollectionDataControl : BaseDataControl<BugStateList>
{
	private static BugCollectionDataControl _instance;

	public static BugCollectionDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BugCollectionDataControl)) as BugCollectionDataControl;
				if (_instance == null)
				{
					Debug.Log("No BugCollectionDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new BugCollectionDataManager();
	}
}
