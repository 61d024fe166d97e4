// Stands in for the scene file 5_Main's den: the test dig layout, the tutorial machine, the bunny bodies
// and clips, the dig tag marker and the dance floor.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>Clips on the bunny's animated body: the ones FSMBunny plays, its idle and the dance floor's.</summary>
		public static readonly string[] BunnyClips =
		{
			"crawl_walk", "eat_large", "fall", "hop", "hover_idle", "hover_dig", "ouch", "pick_up", "poke", "select_idle",
			"select_intro", "dig_fwd", "dig_up", "dig_dwn", "idle", "dance",
		};

		// BreedData.init loads one body per mesh state: resourceName + this suffix.
		static readonly (BunnyVisibleMeshState state, string suffix)[] BunnyBodies =
		{
			(BunnyVisibleMeshState.Animated, "Mesh"), (BunnyVisibleMeshState.StaticIdle, "_Static"),
			(BunnyVisibleMeshState.StaticSleeping, "_Sleeping_Static"), (BunnyVisibleMeshState.StaticSitting, "_Sit_Static"),
			(BunnyVisibleMeshState.StaticTunnel, "_Static_Tunnel"), (BunnyVisibleMeshState.StaticGem, "_Gem_Static"),
			(BunnyVisibleMeshState.StaticReading, "_Reading_Static"),
		};

		static partial void WireDen(Transform root, Zone zone)
		{
			zone.gridTestLayout = GridTestLayout.Room;
			// Tile types by the dig state of the tile and the one below it (row + 1): rock blocks, a dug tile
			// over rock is floor, a dug tile over a dug one is a shaft.
			TileType Type(DigStateEnum self, DigStateEnum? below, bool obstacle, TileCollisionType collision) => new TileType
			{
				prefab = zone.defaultTileType.prefab, prettyPrefab = zone.defaultTileType.prettyPrefab, aStarObstacle = obstacle, collisionType = collision,
				roomType = collision == TileCollisionType.Ground ? TileRoomType.HasFloor : collision == TileCollisionType.Tunnel ? TileRoomType.Pipe : default,
				patternEntries = below == null ? new[] { new PatternEntry { digState = self } }
					: new[] { new PatternEntry { digState = self }, new PatternEntry { pos = new Vector2(0f, 1f), digState = below.Value } },
				// A floor has a collider at its bottom (layer 11): floor paint and bunny shadows ray for it.
				createsCollision = collision == TileCollisionType.Ground,
				collisions = collision == TileCollisionType.Ground ? new List<ZoneTileDirection> { ZoneTileDirection.Down } : new List<ZoneTileDirection>(),
			};
			zone.defaultTileType = Type(DigStateEnum.Filled, null, true, TileCollisionType.Obstacle);
			zone.tileTypeDefs = new[]
			{
				zone.defaultTileType, Type(DigStateEnum.Rough, DigStateEnum.Filled, false, TileCollisionType.Ground),
				Type(DigStateEnum.Rough, DigStateEnum.Rough, false, TileCollisionType.Tunnel),
			};

			// The dig marker and the crack are drawn by a renderer; the dig dust is a particle system.
			foreach (GameObject art in new[] { zone.tagPrefab, zone.crackPrefab })
				if (art.GetComponent<Renderer>() == null)
					Add<MeshFilter>(art);
			if (zone.fxDiggingPrefab.GetComponent<ParticleSystem>() == null)
				Add<ParticleSystem>(zone.fxDiggingPrefab);

			// One object runs the tutorial: its state and the machine beside it, off until TutorialManager.init.
			var tutorial = root.Find("TutorialManager").GetComponent<TutorialManager>();
			Object.Destroy(tutorial.tutorialMachine.gameObject);
			tutorial.tutorialMachine = tutorial.tutorialFSM.gameObject.AddComponent<SimpleStateMachine>();
			tutorial.tutorialMachine.enabled = false;
			tutorial.tutorialFSM.enabled = false;
			// It is no thing in the den to touch.
			Object.DestroyImmediate(tutorial.tutorialFSM.GetComponent<BoxCollider>());

			// The bunny card's close-up camera, on while the card is shown.
			var card = (Popup_Bunny_Card)HUDManager.instance.GetPopupPrefabWithName("Bunny_Card");
			if (card.viewportCam.cam == null)
			{
				card.viewportCam.cam = Child<Camera>(card.viewportCam.baseTransform, "viewportCam");
				card.viewportCam.cam.enabled = false;
			}

			// The breed popup's six possible-baby slots: icon, name, rare badge.
			var breedStart = (Popup_Breed_Start)HUDManager.instance.GetPopupPrefabWithName("Object_BreedStart");
			if (breedStart.possibleGroups.Length == 0)
			{
				breedStart.possibleGroups = new GameObject[6];
				breedStart.possibleRareIcons = new GameObject[6];
				for (int i = 0; i < 6; i++)
				{
					breedStart.possibleGroups[i] = Child<TextureLoader>(breedStart.transform, "possibleGroup" + i).gameObject;
					breedStart.labelName.Add(Child<exSpriteFont>(breedStart.possibleGroups[i].transform, "labelName"));
					breedStart.possibleRareIcons[i] = Obj("rareIcon", breedStart.possibleGroups[i].transform);
				}
			}

			BreedBodyType body = root.Find("BreedData").GetComponent<BreedData>().bodyTypes[0];
			body.prefabs = BunnyBodies.Select(b => new BreedBodyPrefab { state = b.state }).ToArray();
			foreach ((BunnyVisibleMeshState state, string suffix) in BunnyBodies)
				BunnyBody(body.resourceName + suffix, state == BunnyVisibleMeshState.Animated);

			// Two bunnies dance on it; the chart's InGamePrefab names it.
			var floor = Add<DanceFloor>(Obj("DanceFloor", null, default, 12));
			floor.usesTouchLayerName = "Furniture";
			floor.touchUsingHUDCamera = false;
			FurnitureCollider(floor, 1.8f, 0.76f);
			floor.furnitureMesh = Template("DanceFloor_Mesh");
			floor.furnitureMesh.AddComponent<MeshRenderer>();
			floor.interactive = true;
			floor.interactNodes = new FurnitureInteractNode[2];
			for (int i = 0; i < 2; i++)
				floor.interactNodes[i] = new FurnitureInteractNode
				{
					interactNode = Obj("InteractNode" + i, floor.transform, new Vector3(i * 0.8f - 0.4f, 0f, 0f)).transform, isActive = true,
					anims = new[] { new FurnitureInteractNodeAnim { anim = "dance", infinitePlayTimes = true } },
				};
			EngineHost.RegisterPrefab("DanceFloor", floor.gameObject);
		}

		// Bunny_1: every mesh state gets its body from BreedData; the parts FSMBunny moves sit at its origin.
		static void BunnyPrefab(FSMBunny bunny)
		{
			bunny.gameObject.AddComponent<SimpleStateMachine>();
			// Touches reach the bunny through its touch collider only.
			Object.DestroyImmediate(bunny.GetComponent<BoxCollider>());
			bunny.usesTouchLayerName = bunny.touchCollider.usesTouchLayerName = "Bunny";
			bunny.touchUsingHUDCamera = bunny.touchCollider.touchUsingHUDCamera = false;
			// "Hold your finger on your bunnies to lift them up": a drag starts after a short hold.
			bunny.draggable = true;
			bunny.timeBeforeDrag = 0.3f;
			// As wide as a bunny, not a whole tile: two dancers side by side leave the egg between them free.
			bunny.touchCollider.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 1f);
			foreach (Transform part in new[] { bunny.offsetBase, bunny.animatedCharacterBase.transform, bunny.touchCollider.transform, bunny.fxEatFoodSprayLocator })
				part.localPosition = Vector3.zero;
			bunny.shadowObject.AddComponent<MeshRenderer>();
			bunny.idleAnims = new[] { new IdleAnim { idleName = "idle", time = 3f } };
			bunny.visibleMeshItems = BunnyBodies.Select(b => new BunnyVisibleMeshItem { state = b.state }).ToList();
		}

		// A body: the geometry, open and closed eyes and the accessory nodes; the animated one plays the clips.
		static void BunnyBody(string name, bool animated)
		{
			GameObject go = Obj(name);
			Transform geoParent = go.transform;
			if (animated)
			{
				Clips(go.AddComponent<Animation>(), BunnyClips);
				geoParent = Obj(Constants.Bunny_RootTobject, go.transform).transform;
			}
			Add<MeshFilter>(Obj(Constants.Bunny_objectName, geoParent));
			foreach (string part in new[] { Constants.Bunny_Animated_eyes, Constants.Bunny_Animated_eyes_Closed })
				Add<MeshFilter>(Obj(part, go.transform));
			foreach (string part in new[] { Constants.Bunny_Animated_Head, Constants.Bunny_Animated_Back, Constants.Bunny_Animated_EarLeft, Constants.Bunny_Animated_EarRight })
				Obj(part, go.transform);
			EngineHost.RegisterPrefab(name, go);
		}
	}
}
