/// <summary>
/// Find-only singleton: instance is the live component in the loaded scenes, or null.
/// </summary>
public abstract class MonoSingletonNoCreate<T> : MonoSingletonNoCreateMB where T : MonoSingletonNoCreateMB
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if ((UnityEngine.Object)_instance == null)
			{
				_instance = FindObjectOfType(typeof(T)) as T;
			}
			return _instance;
		}
	}

	public static bool singletonInited
	{
		get
		{
			T inst = instance;
			return (UnityEngine.Object)inst != null && inst._singletonInited;
		}
	}

	public static bool NullOrNotInitted()
	{
		return (UnityEngine.Object)instance == null || singletonInited == false;
	}
}
