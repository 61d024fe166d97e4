/*
 * Drives a collectible bug on a dug grid. The bug wanders between neighbouring filled tiles,
 * turning to face each move, and is collected when touched or when the tile beneath it stops being
 * filled. Init must run before the state methods, since it sets the zone, mesh and animatedMesh
 * they use. Each ZoneGridElement keeps a bugCount that rises when a bug occupies or targets it and
 * falls when the bug leaves, so bugs never pick a tile another bug holds. A move tweens the
 * position with HOTween, and the tween's completion callback makes the destination the current
 * tile.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class FSMBug : SimpleState 
{

	/// <summary>
	/// Tile the bug stands on; startElement and destElement are set only while a move is under way,
	/// and both carry a bugCount until it ends.
	/// </summary>
	ZoneGridElement 	currentElement;
	ZoneGridElement 	startElement;
	ZoneGridElement 	destElement;

	public GameObject meshPrefab;

	public int patternID;

	public float moveToPointTime;
	public float moveToPointDelayTimeMin;
	public float moveToPointDelayTimeMax;
	/// <summary>
	/// Counts down in Idle; MoveToPoint_EnterQuery lets a move start once it reaches zero or below.
	/// </summary>
	float moveToPointDelayTimer;
	private GameObject mesh;
	private Animation animatedMesh;
	public string fxBugCollect;

	bool inited = false;
	public DeltaRemoteSerializable<BVModels.BugState> serializer;

	/// <summary>
	/// Target rotation set by FaceDirection and approached each frame in MoveToPoint.
	/// </summary>
	private Quaternion rotateTowards = Quaternion.identity;

	public override void RegisterStates ()
	{
		editorName = "FSMBug";
		RegisterState("MoveToPoint", MoveToPoint_EnterQuery, MoveToPoint_ExitQuery, MoveToPoint, MoveToPoint_Enter,null);
		RegisterState("Idle", null, null, Idle, Idle_Enter,null);
	}

	/// <summary>
	/// GUID choice: a passed value of 1 or more wins; otherwise an existing guid of 1 or more is
	/// kept; otherwise a new one is requested. The inited flag makes repeat calls do nothing.
	/// </summary>
	public override void Init(int inGuid=-1)
	{
		if(!inited)
		{
			if(inGuid >= 1)
			{
				guid = inGuid;
			}
			else if(guid < 1)
			{
				guid = NetworkControl.instance.guidControl.requestGUID("normal");
			}
			serializer = new DeltaRemoteSerializable<BVModels.BugState>(this);

			zone = Zone.instance;

			AudioManager.PlaySound("bv_bug_chirp", transform);
			TouchRegister("Collectible");
			gameObject.layer = 14;

			// Claims the starting tile so other bugs won't move onto it.
			currentElement = zone.GetTileAtPosition(transform.position);
			if(currentElement != null)
			{
				currentElement.bugCount++;						
			}

			mesh = (GameObject)Instantiate(meshPrefab);
			mesh.transform.parent = transform;
			mesh.transform.localPosition = Vector3.zero;
			mesh.transform.rotation = Quaternion.identity;

			// Uses the first direct child with an Animation component; the lines below require
			// that such a child exists.
			foreach(Transform child in mesh.transform)
			{
				if(child.animation != null)
				{
					animatedMesh = child.animation;
					break;
				}
			}

			// Putting feet and antenna on separate animation layers lets both clips play at once,
			// since Play stops only clips on the same layer; the feet clip is then disabled until
			// a move begins.
			animatedMesh["base_feet"].layer = 0;
			animatedMesh["base_antenna"].layer = 1;
			animatedMesh.Play("base_antenna");
			animatedMesh.Play("base_feet");
			animatedMesh["base_feet"].enabled = false;

			// Get Pattern
			if(patternID <= 0)
			{
				patternID = BugData.instance.GetRandomPatternID();
			}

			Renderer renderer = FindFirstRenderer(mesh.transform);
			
			if(renderer != null)
			{
				// Reading renderer.material gives this renderer its own material instance. The
				// pattern texture is set on that instance, which is then shared to every renderer
				// under the mesh except one named Shadow_Quad, so all parts show the same pattern
				// without changing the prefab's material.
				renderer.material.SetTexture("_MainTex", BugData.instance.GetPatternDefWithID(patternID).patternTex);

				Material newMat = renderer.material;
				SetNewSharedMat(mesh.transform, newMat);
			}

			inited = true;
		}
	}

	public override bool TouchRelease()
	{
		// Release any tile this bug still holds
		if(destElement != null)
		{
			HOTween.Kill(transform);
			destElement.bugCount--;
			startElement.bugCount--;
			destElement = null;
		}
		else if(currentElement != null)
		{
			currentElement.bugCount--;
		}
		currentElement = null;

		// Save bug data
		BugDataControl.instance.dataManager.removeChild(this);
		
		// Collect the bug
		BugData.instance.CollectBugWithPatternID(patternID);
		AudioManager.PlaySound("bv_bug_squish", transform.position);
		FXManager.instance.CreateDroppedEffect(fxBugCollect, 0.0f, 2.0f, 2.0f, transform.position,Quaternion.identity);
		
		// Destroy takes effect at the end of the frame, so the first-catch code below still runs.
		Destroy(gameObject);

		// Shown once only, because the CollectedBug flag is set after the popup and arrow are
		// queued.
		if(!PlayerData.instance.HasPutCollectedABug())
		{
			SequentialPopupItem popup = new SequentialPopupItem();
			popup.seqType = SequentialPopupType.NoMoney;
			popup.dialogText = "You caught a bug! Let's start a collection!";
			popup.titleText = "Bug Collection";
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popup,false);
			
			Popup_Bugs bugLog = (Popup_Bugs)HUDManager.instance.GetPopupPrefabWithName("Bug_Log");

			bugLog.arrow = ((GameObject)Instantiate(HUDManager.instance.GetTemplatePrefabWithName("TutorialArrow1"))).GetComponent<TutorialArrow>();
			bugLog.arrow.SetRedSkin();
			bugLog.arrow.direction = ZoneTileDirection.Left;
			bugLog.arrow.offset = new Vector3(88,0,0);
			bugLog.arrow.follow2DTransform = HUDManager.instance.leftButtons.bugLogBtn.transform;
			bugLog.arrow.follow3DTransform = null;
			bugLog.arrow.SetText("Tap here to see your bug collection!");
			
			bugLog.arrow.gameObject.SetActiveRecursively(true);
			PlayerData.instance.SetPlayerFlag(PlayerFlag.CollectedBug);
		}

		return true;

	}

	/// <summary>
	/// Recursively assigns inMat as the shared material on this transform and all descendants with
	/// a renderer, skipping any transform named Shadow_Quad while still visiting its children.
	/// </summary>
	public void SetNewSharedMat(Transform inTrans, Material inMat)
	{
		if(inTrans.name != "Shadow_Quad" && inTrans.renderer != null && inTrans.renderer.material != null)
		{
			inTrans.renderer.sharedMaterial = inMat;
		}			
		
		foreach(Transform child in inTrans)
		{
			SetNewSharedMat(child, inMat);
		}
	}

	/// <summary>
	/// Returns this transform's renderer, otherwise the result of searching its first child only;
	/// later siblings are not visited, and a leaf with no renderer returns null.
	/// </summary>
	public Renderer FindFirstRenderer(Transform inTrans)
	{
		if(inTrans.renderer != null)
		{
			return inTrans.renderer;
		}
		
		foreach(Transform child in inTrans)
		{
			return FindFirstRenderer(child);
		}
		
		return null;
	}

	/// <summary>
	/// Only records the target rotation about z, which MoveToPoint then turns toward: Up is 0°,
	/// Left +90°, Right -90°, Down 180°.
	/// </summary>
	public void FaceDirection(ZoneTileDirection inDirection)
	{
		Quaternion newRot = Quaternion.identity;

		switch(inDirection)
		{
			case ZoneTileDirection.Left:
			{
				newRot = Quaternion.Euler(0,0,90.0f);
			}
			break;
			case ZoneTileDirection.Right:
			{
				newRot = Quaternion.Euler(0,0,-90);
			}
			break;
			case ZoneTileDirection.Up:
			{
				newRot = Quaternion.Euler(0,0,0);
			}
			break;
			case ZoneTileDirection.Down:
			{
				newRot = Quaternion.Euler(0,0,180.0f);
			}
			break;
		}

		rotateTowards = newRot;
	}
	
	/// <summary>
	/// Runs every update. If the bug's tile no longer exists or is no longer filled, the bug is
	/// collected as if it had been touched.
	/// </summary>
	public override void FSMUpdate ()
	{
		ZoneGridElement checkElement = zone.GetTileAtPosition(transform.position);
		if(checkElement == null || checkElement.digState != DigStateEnum.Filled)
		{
			TouchRelease();
		}
	}

	public void Idle_Enter()
	{ animatedMesh["base_feet"].enabled = false;}

	public void Idle()
	{ moveToPointDelayTimer -= Time.deltaTime;		}

	public bool MoveToPoint_EnterQuery()
	{ 
		if(moveToPointDelayTimer <= 0)
		{return true;}
		
		return false;
	}

	public void MoveToPoint_Enter()
	{
		// Delays of 0.5 seconds or less are rounded down to zero. For example, with a min of 0.2
		// and a max of 1.0, a roll of 0.4 lets the next move start straight away.
		moveToPointDelayTimer = UnityEngine.Random.Range(moveToPointDelayTimeMin, moveToPointDelayTimeMax);
		moveToPointDelayTimer = moveToPointDelayTimer <= 0.5f ? 0.0f : moveToPointDelayTimer;

		currentElement = zone.GetTileAtPosition(transform.position);

		// Get empty nodes surrounding it
		List<ZoneGridElement> emptyTiles = new List<ZoneGridElement>();
		ZoneGridElement tmpLeftElement 		= zone.GetTileAtPosition(transform.position + new Vector3(-1,0,0));
		ZoneGridElement tmpRightElement 	= zone.GetTileAtPosition(transform.position + new Vector3(1,0,0));
		ZoneGridElement tmpUpElement 		= zone.GetTileAtPosition(transform.position + new Vector3(0,1,0));
		ZoneGridElement tmpDownElement 		= zone.GetTileAtPosition(transform.position + new Vector3(0,-1,0));

		if(tmpLeftElement != null && tmpLeftElement.digState == DigStateEnum.Filled && tmpLeftElement.bugCount == 0)
		{ emptyTiles.Add(tmpLeftElement); }		

		if(tmpRightElement != null && tmpRightElement.digState == DigStateEnum.Filled && tmpRightElement.bugCount == 0)
		{ emptyTiles.Add(tmpRightElement); }	

		if(tmpUpElement != null && tmpUpElement.digState == DigStateEnum.Filled && tmpUpElement.bugCount == 0)
		{ emptyTiles.Add(tmpUpElement); }	

		// Downward moves are also limited to tiles whose grid y is below gridSizeY - 4.
		if(tmpDownElement != null && tmpDownElement.digState == DigStateEnum.Filled && tmpDownElement.bugCount == 0 && tmpDownElement.position.y < Zone.instance.gridSizeY-4)
		{ emptyTiles.Add(tmpDownElement); }

		if(emptyTiles.Count > 0)
		{
			destElement = emptyTiles[UnityEngine.Random.Range(0,emptyTiles.Count)];

			// Grid y runs opposite to world y, so a tile at grid y 3 sits at world y -3. With the
			// bug at world y -2, the test gives -3 - (-2) = -1 < 0, so the bug faces Down.
			if(destElement.position.y*-1 - transform.position.y < 0)
			{
				FaceDirection(ZoneTileDirection.Down);
			}
			else if(destElement.position.y*-1 - transform.position.y > 0)
			{
				FaceDirection(ZoneTileDirection.Up);
			}
			else if(destElement.position.x - transform.position.x < 0)
			{
				FaceDirection(ZoneTileDirection.Left);
			}
			else if(destElement.position.x - transform.position.x > 0)
			{
				FaceDirection(ZoneTileDirection.Right);
			}

			// The destination is reserved now so no other bug chooses it during the tween; the
			// start tile is released in the callback.
			destElement.bugCount++;
			startElement = currentElement;
			
			// Eases the position to the destination over moveToPointTime while keeping the current
			// z.
			HOTween.To(transform, moveToPointTime,new TweenParms().Prop("position", new Vector3(destElement.position.x, destElement.position.y*-1, transform.position.z)).Ease(EaseType.EaseInOutSine).OnComplete( () => {
				currentElement = destElement;
				destElement = null;
				startElement.bugCount--;
			}));

			animatedMesh["base_feet"].enabled = true;
		}
		else
		{
			// With no free neighbour, destElement stays null and MoveToPoint_ExitQuery passes at
			// once.
			destElement = null;
		}
	}

	/// <summary>
	/// The move state ends once the tween callback or TouchRelease clears destElement.
	/// </summary>
	public bool MoveToPoint_ExitQuery()
	{ if(destElement == null)return true; return false;	}

	public void MoveToPoint()
	{
		if(transform.rotation != rotateTowards)
		{
			// Covers deltaTime*10 of the remaining angle each frame, about 0.17 of it at 60 fps.
			transform.rotation = Quaternion.Slerp(transform.rotation, rotateTowards, Time.deltaTime*10f);
		}
	}
}
