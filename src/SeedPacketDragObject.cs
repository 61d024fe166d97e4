using UnityEngine;

/// <summary>
/// The seed packet dragged out of the seed bar: dropped on a clear plant patch it plants the
/// packet's plant there, anywhere else it goes back to the inventory (or, if not yet paid for,
/// is dropped).
/// </summary>
public class SeedPacketDragObject : DragObject
{
	// Screen distance within which a drop counts as being on a plant patch.
	public float dropRadius = 100f;
	// Distance in front of the camera plane at which the packet follows the finger.
	public float dragDepth = 2f;

	public override void TouchDragStart()
	{
		base.TouchDragStart();
		FollowTouch();
	}

	public override void TouchDrag()
	{
		FollowTouch();
	}

	public override void TouchDragRelease(Vector2 inPos)
	{
		base.TouchDragRelease(inPos);

		// A packet that came from the inventory has its item's guid; one taken from the bar's
		// store slots has none and is paid for only when planted.
		bool owned = guid >= 1;
		PlantPatch patch = itemDef != null ? FindClearPatchAt(inPos) : null;
		if (patch == null || (owned == false && PlayerData.instance.CanAfford(itemDef, true) == false))
		{
			if (owned)
			{
				ReturnToInventory(false);
			}
			else
			{
				Destroy(gameObject);
			}
			return;
		}

		if (owned == false)
		{
			PlayerData.instance.AddGems(-itemDef.storeCost);
			PlayerData.instance.SubtractStars(itemDef.storeStarCost);
		}
		wasReleasedFromInventory = true;
		patch.PlantSeed(itemDef.seedPacketPlantID);
		if (string.IsNullOrEmpty(itemDef.seedPlantQuest) == false && itemDef.seedPlantQuest != "-1")
		{
			MonoSingleton<QuestData>.instance.IncrementQuestWithID(itemDef.seedPlantQuest, 1);
		}
		CountData.instance.IncrementCount(itemDef.defID, CountType.PlantPlanted, 1);
		PlantPatchDataControl.instance.autoSave(patch);
		Destroy(gameObject);
	}

	private Camera WorldCamera()
	{
		Camera_Underground camControl = MonoSingletonNoCreate<Camera_Underground>.instance;
		return camControl != null ? camControl.cam : null;
	}

	private void FollowTouch()
	{
		Camera cam = WorldCamera();
		if (cam == null)
		{
			return;
		}
		Vector2 touchPos = GetTouchPos(false);
		transform.position = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z * -1 - dragDepth));
	}

	private PlantPatch FindClearPatchAt(Vector2 screenPos)
	{
		Camera cam = WorldCamera();
		Zone z = zone != null ? zone : Zone.instance;
		if (cam == null || z == null || z.plantPatchesGroup == null)
		{
			return null;
		}

		PlantPatch closest = null;
		float closestDist = dropRadius;
		foreach (Transform t in z.plantPatchesGroup)
		{
			PlantPatch patch = t.GetComponent<PlantPatch>();
			if (patch == null || patch.state != PlantPatchCurrentState.Clear)
			{
				continue;
			}
			Vector3 patchScreen = cam.WorldToScreenPoint(t.position);
			float dist = Vector2.Distance(screenPos, new Vector2(patchScreen.x, patchScreen.y));
			if (dist <= closestDist)
			{
				closestDist = dist;
				closest = patch;
			}
		}
		return closest;
	}
}
