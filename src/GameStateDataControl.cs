/*
 * Scene singleton whose data manager is a GameStateDataManager, created by initDataControl.
 */
using BVModels;
using UnityEngine;

public class GameStateDataControl : BaseDataControl<GameState>
{
	private static GameStateDataControl _instance;

	public static GameStateDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				// Scans the scene on each access until an instance is found and cached.
				_instance = FindObjectOfType(typeof(GameStateDataControl)) as GameStateDataControl;
				if (_instance == null)
				{
					Debug.Log("No GameStateDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new GameStateDataManager();
	}
}
