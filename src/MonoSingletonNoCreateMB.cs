/// <summary>
/// Non-generic base of the find-only singletons, so that a scene controller can list and
/// initialise them in the inspector.
/// </summary>
public class MonoSingletonNoCreateMB : MonoBehaviour
{
	internal bool _singletonInited = false;

	public void InitSingleton()
	{
		if (_singletonInited)
		{
			return;
		}
		InitFromSingleton();
		_singletonInited = true;
	}

	public virtual void InitFromSingleton()
	{
	}
}
