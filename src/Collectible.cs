using BVModels;
using UnityEngine;

/// <summary>
/// A gem lying in the dirt. Tapping it gives gemValue gems and removes it from the saved gems.
/// </summary>
public class Collectible : Touchable
{
	public int guid;
	public int gameObjIdx;
	public int gemValue = 1;
	public string audioCollect = "Gem 1";
	public DeltaRemoteSerializable<GemState> serializer;

	/// <summary>
	/// A guid below 1 asks for a new one.
	/// </summary>
	public void Init(int inGuid)
	{
		guid = inGuid >= 1 ? inGuid : MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
		serializer = new DeltaRemoteSerializable<GemState>(this);
		GemStateDataControl.instance.dataManager.addChild(this);
		touchUsingHUDCamera = false;
		TouchRegister(usesTouchLayerName);
	}

	public override bool TouchRelease()
	{
		TouchUnregister();
		PlayerData.instance.AddGemsWithText(gemValue, transform.position, true, 0f);
		if (audioCollect != string.Empty)
		{
			AudioManager.PlaySound(audioCollect, transform.position);
		}
		GemStateDataControl.instance.dataManager.removeChild(this);
		Destroy(gameObject);
		return true;
	}
}
