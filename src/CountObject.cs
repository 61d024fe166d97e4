/*
 * Holds one counter for a definition ID and CountType, together with a GUID and a
 * DeltaRemoteSerializable wrapper; CountData finds it by defIdTypeString.
 */
using UnityEngine;

public class CountObject
{
	public int guid;
	public string defID;
	public int count;
	public CountType typeID;
	public DeltaRemoteSerializable<BVModels.CountState> serializer;
	public string defIdTypeString { get { return GetDefIDTypeKey(defID, typeID); } }

	public CountObject(string inDefID, CountType inTypeID, int inCount = 0, int inGuid = -1)
	{
		// An inGuid of -1 requests a new GUID.
		this.guid = inGuid == -1 ? NetworkControl.instance.guidControl.requestGUID("normal") : inGuid;
		this.defID = inDefID;
		this.typeID = inTypeID;
		this.count = inCount;
		this.serializer = new DeltaRemoteSerializable<BVModels.CountState>(this);
	}
	
	/// <summary>
	/// Example: defID "p7" with PlantPicked gives "p7_PlantPicked".
	/// </summary>
	public static string GetDefIDTypeKey(string defID, CountType typeID) {
		return defID + "_" + typeID.ToString();
	}
}
