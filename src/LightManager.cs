/*
 * Finds and caches the scene's LightManager on first access, logging and returning null when none
 * exists.
 */
using UnityEngine;

public class LightManager : MonoBehaviour
{
	private static LightManager _instance;
	
	public Light[] lights;
	
	public static LightManager instance
	{
		get
		{
			if(_instance == null)
			{
				LightManager instance = (LightManager)FindObjectOfType(typeof(LightManager));
				
				if(instance == null)
				{
					Debug.Log("No light manager found!");
					return null;
				}
				
				_instance = instance;
			}
			
			return _instance;
		}
	}
}
