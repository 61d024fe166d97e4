/*
 * Finds the scene's PlayerDataControl lazily and logs on each lookup that finds none;
 * initDataControl gives it the PlayerDataManager whose record PlayerData reads and writes.
 */
using BVModels;
using UnityEngine;

public class PlayerDataControl : BaseDataControl<PlayerDataState>
{
	private static PlayerDataControl _instance;

	public static PlayerDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PlayerDataControl)) as PlayerDataControl;
				if (_instance == null)
				{
					Debug.Log("No PlayerDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new PlayerDataManager();
	}
}
