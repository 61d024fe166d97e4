using UnityEngine;

/// <summary>
/// For harvest notification. This is to focus the camera watch something while the user read the popup.
/// </summary>
public class HarvestNotifyButton : Touchable {

	// called the first frame this fun is active not when it is instantiated
	private bool inited = false;
	public Transform target;
	
	public Transform rotateGroup;
	
	public exSprite icon;
	
	public Vector3 iconStartPos;
	
	#region Mono
	private void Awake()
	{
		iconStartPos = new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y, icon.transform.localPosition.z);
	}

	public void Start()
	{
		if (!inited)
		{
			TouchRegister("HUDLower");
			// Layer 14 is set by hand here, so it must match whatever layer the touch system
			// raycasts against.
			gameObject.layer = 14;
			inited = true;
		}
	}
	#endregion
	
	#region Touchable
	override public bool TouchRelease()
	{
		// Keeps the camera's current zoom as Z and pans without snapping at five times speed,
		// giving control back on arrival and respecting the world limits.
		MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(new Vector3(target.position.x, 
			target.position.y, -MonoSingletonNoCreate<Camera_Underground>.instance.zoomDistance), false, true, 5, true);
		return true;
	}
	#endregion
}
