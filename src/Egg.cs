using UnityEngine;

/// <summary>
/// The egg a dance floor lays. Tapping it tapsToHatch times hatches a baby of breedSpeciesDef in
/// the colour of the music it was bred to, and shows the birth popup.
/// </summary>
public class Egg : Furniture
{
	public BreedSpeciesDef breedSpeciesDef;
	public int musicTrackID;
	public int tapsToHatch = 3;
	public string audioTap = "bv_eggTap";
	public string audioHatch = "bv_eggHatch";

	/// <summary>
	/// The fields of the saved egg: bit state (music track in bits 8-15, place and interact quest
	/// flags in bits 29 and 30, as EggSpawnProps.setFromBitState reads them), species and floor.
	/// </summary>
	public int state;
	public string speciesId = "-1";
	public int danceFloorGuid = -1;
	[System.NonSerialized]
	public DanceFloor danceFloor;

	private int _taps;
	private bool _hatched;

	public override void Init(int inGuid = -1)
	{
		if (initted)
		{
			return;
		}
		isAnEgg = true;
		parentsToFurnitureGroup = false;
		base.Init(inGuid);
		draggable = false;
		transform.parent = zone.eggGroup;
		zone.numEggsInWorld++;
		speciesId = breedSpeciesDef != null ? breedSpeciesDef.defID : "-1";
		state = ((musicTrackID & 0xff) << 8) | (didSetPlaceQuest ? 1 << 29 : 0) | (didSetInteractQuest ? 1 << 30 : 0);
		PlayerData.instance.UpdatePlayerUI();
	}

	public override bool TouchRelease()
	{
		if (_hatched)
		{
			return true;
		}
		_taps++;
		if (_taps < tapsToHatch)
		{
			AudioManager.PlaySound(audioTap, transform.position);
			transform.localScale = Vector3.one * (1f + 0.1f * _taps);
			return true;
		}
		Hatch();
		return true;
	}

	private void Hatch()
	{
		_hatched = true;
		TouchUnregister();
		AudioManager.PlaySound(audioHatch, transform.position);

		InventoryItemDef bunnyDef = MonoSingleton<ItemData>.instance.GetBunnyItemDefWithSpeciesID(breedSpeciesDef.defID, musicTrackID);
		if (bunnyDef != null)
		{
			BunnySpawnProps props = new BunnySpawnProps();
			props.guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
			// On the floor's tile, not at the egg, which sits raised above it.
			Vector3 floorPos = danceFloor != null ? danceFloor.transform.position : transform.position;
			props.tilePos = new Vector2(floorPos.x, -floorPos.y);
			props.bunnyDefID = bunnyDef.defID;
			props.experience = 0;
			props.energy = 10f;
			FSMBunny baby = MonoSingleton<BunnySpawner>.instance.SpawnBunny(props);
			baby.energy = baby.maxEnergy;

			CountData.instance.IncrementCount(breedSpeciesDef.defID, CountType.BunnyBred, 1);
			LoggingControl.logInventoryAction(baby.guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);

			Popup_Bunny_Birth birthPopup = (Popup_Bunny_Birth)HUDManager.instance.GetPopupPrefabWithName("Bunny_Birth");
			birthPopup.itemDef = bunnyDef;
			birthPopup.breedSpeciesDef = breedSpeciesDef;
			HUDManager.instance.ShowPopup("Bunny_Birth", false, false);
		}

		if (danceFloor != null)
		{
			danceFloor.DetachEgg(this);
		}
		EggDataControl.instance.dataManager.removeChild(this);
		zone.numEggsInWorld--;
		if (zone.selectedFurniture == transform)
		{
			zone.SelectTouchable(null);
		}
		transform.parent = null;
		Destroy(gameObject);
		PlayerData.instance.UpdatePlayerUI();
	}
}
