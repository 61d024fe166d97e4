using UnityEngine;

/// <summary>
/// Anything in the world that will open the store can use this
/// </summary>
public class StoreButton : Touchable {

	// called the first frame this fun is active not when it is instantiated
	private bool inited = false;
	
	public void Start()
	{
		if (!inited)
		{
			TouchRegister("WorldUI");
			gameObject.layer = 14;
			inited = true;
		}
	}
	
	override public bool TouchRelease()
	{
		// A tap is still consumed while the tutorial blocks the store, so nothing behind it
		// reacts.
		if (MonoSingleton<TutorialManager>.instance.allowOpenStore)
		{
			HUDManager.instance.ShowPopup("Shop", false, false);
		}
		return true;
	}
}
