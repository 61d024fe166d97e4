/*
 * World-space seed button. On its first Start it registers for "WorldUI" touches and sets its
 * layer to 14; on release it plays a select sound and opens the seed mode bar popup.
 */
using UnityEngine;

public class Button_Seed : Touchable
{
	private bool inited;

	public void Start()
	{
		if (!inited)
		{
			TouchRegister("WorldUI");
			gameObject.layer = 14;
			inited = true;
		}
	}

	public override bool TouchRelease()
	{
		AudioManager.PlaySound("bv_select");
		HUDManager.instance.ShowPopup("ModeBar_Seed", false, false);
		return true;
	}
}
