using UnityEngine;

/// <summary>
/// Find-or-create singleton. The instance is looked up lazily, so subclasses may keep their own
/// Awake/Start.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : UnityEngine.Component
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if ((UnityEngine.Object)_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
				if ((UnityEngine.Object)_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public virtual void Init()
	{
	}
}
